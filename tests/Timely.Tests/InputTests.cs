/*
 * Unit tests for the input-editing rules of the button list, with no phone or page involved.
 * `CanApplyCode` is called on a `List<ButtonCode>` and says whether a key may be pressed next. It
 * can also change the list before that key goes in, while appending the key itself is left to the
 * caller. `FixupExpression` rewrites the list in place so that what was typed is a complete
 * expression.
 */
using System.Collections.Generic;
using Timely.Calculator;
using Timely.Forms.Code;
using Xunit;
using static Timely.Calculator.ButtonCode;

namespace Timely.Tests
{
    public class InputTests
    {
        [Fact]
        public void ANewOperatorReplacesTheLastButNotAfterPercent()
        {
            // The trailing `Add` is removed and `Multiply` is not appended, so the list ends as
            // just `One` for the caller to add the new operator to.
            var input = new List<ButtonCode> { One, Add };
            Assert.True(input.CanApplyCode(Multiply));
            Assert.Equal(new[] { One }, input);

            // `Percent` is not treated as a replaceable operator, so the list is left unchanged.
            input = new List<ButtonCode> { One, Percent };
            Assert.True(input.CanApplyCode(Add));
            Assert.Equal(new[] { One, Percent }, input);
        }

        [Fact]
        public void ASeparatorAfterAnOperatorGetsALeadingZero()
        {
            // A `Zero` is inserted so the separator will follow a digit; the separator itself is
            // still not added.
            var input = new List<ButtonCode> { One, Add };
            Assert.True(input.CanApplyCode(DecimalSeparator));
            Assert.Equal(new[] { One, Add, Zero }, input);

            input = new List<ButtonCode> { One, Subtract };
            Assert.True(input.CanApplyCode(TimeSeparator));
            Assert.Equal(new[] { One, Subtract, Zero }, input);
        }

        [Fact]
        public void OnePointPerNumberAndOnlyAfterADigit()
        {
            // The current number already has a decimal point, so a second one is refused.
            Assert.False(new List<ButtonCode> { One, DecimalSeparator, Five }.CanApplyCode(DecimalSeparator));
            // `Add` starts a new number, so its own decimal point is allowed again.
            Assert.True(new List<ButtonCode> { One, DecimalSeparator, Five, Add, Two }.CanApplyCode(DecimalSeparator));
            // A bracket is not a digit, and no zero is supplied here, unlike after an operator.
            Assert.False(new List<ButtonCode> { LParentheses }.CanApplyCode(DecimalSeparator));
        }

        [Fact]
        public void AtMostTwoTimeSeparatorsPerOperand()
        {
            Assert.True(new List<ButtonCode> { One, TimeSeparator, Two }.CanApplyCode(TimeSeparator));
            // The third separator in one operand is refused, and after `Add` the count starts
            // again.
            Assert.False(new List<ButtonCode> { One, TimeSeparator, Two, TimeSeparator, Three }.CanApplyCode(TimeSeparator));
            Assert.True(new List<ButtonCode> { One, TimeSeparator, Two, TimeSeparator, Three, Add, Four }.CanApplyCode(TimeSeparator));
            // A number that already has a decimal point cannot become a time.
            Assert.False(new List<ButtonCode> { One, DecimalSeparator }.CanApplyCode(TimeSeparator));
        }

        [Fact]
        public void NoClosingBracketWithoutAnOpenOne()
        {
            Assert.False(new List<ButtonCode> { One }.CanApplyCode(RParentheses));
            // The bracket is open but encloses nothing yet, so closing it is refused.
            Assert.False(new List<ButtonCode> { LParentheses }.CanApplyCode(RParentheses));
            Assert.True(new List<ButtonCode> { LParentheses, One }.CanApplyCode(RParentheses));
            // The only open bracket is already matched.
            Assert.False(new List<ButtonCode> { LParentheses, One, RParentheses }.CanApplyCode(RParentheses));
        }

        [Fact]
        public void FixupDropsADanglingOperatorButKeepsPercent()
        {
            var input = new List<ButtonCode> { One, Add };
            input.FixupExpression();
            Assert.Equal(new[] { One }, input);

            input = new List<ButtonCode> { One, Percent };
            input.FixupExpression();
            Assert.Equal(new[] { One, Percent }, input);

            // The operator left before `Days` is dropped too, not only one at the very end.
            input = new List<ButtonCode> { One, Add, Days };
            input.FixupExpression();
            Assert.Equal(new[] { One, Days }, input);
        }

        [Fact]
        public void FixupClosesOpenBrackets()
        {
            // One `RParentheses` is appended for each unmatched `LParentheses`, here two.
            var input = new List<ButtonCode> { LParentheses, LParentheses, One, Add, Two };
            input.FixupExpression();
            Assert.Equal(new[] { LParentheses, LParentheses, One, Add, Two, RParentheses, RParentheses }, input);
        }
    }
}
