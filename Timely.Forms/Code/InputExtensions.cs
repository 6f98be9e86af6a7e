/*
 * Turns typed text into ButtonCode lists and guards edits to such a list. ToButtonCodes maps
 * characters through IButtonService. CanApplyCode first tidies the list with InputFixup, then
 * checks whether the next code may follow. FixupExpression completes an expression by dropping a
 * dangling operator and closing open brackets. The private counters scan backwards from the end so
 * their rules apply only to the current operand, and several methods change the list they are
 * given in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Timely.Calculator;
using Timely.Forms.Resources;
using Timely.Forms.Services;

namespace Timely.Forms.Code
{
    public static class InputExtensions
    {
        /// <summary>
        /// Percent counts as an operator here, but both fixup methods treat it as a valid ending
        /// and never remove it.
        /// </summary>
        public static bool IsCodeOperator(this ButtonCode code)
        {
            switch (code)
            {
                case ButtonCode.Add:
                case ButtonCode.Subtract:
                case ButtonCode.Multiply:
                case ButtonCode.Divide:
                case ButtonCode.Percent:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads up to the first whitespace character and ignores the rest, so "12 34" yields only
        /// the codes for 1 and 2; any character the service cannot map throws with a formatted
        /// syntax error.
        /// </summary>
        public static IList<ButtonCode> ToButtonCodes(this string expression, IButtonService buttonService)
        {
            var chars = expression.ToCharArray();
            var result = new List<ButtonCode>();

            foreach (var c in chars)
            {
                if (char.IsWhiteSpace(c))
                    break;

                if (buttonService.TryGetCode(c, out var bc))
                    result.Add(bc);
                else
                    throw new InvalidOperationException(string.Format(AppResources.SyntaxErrorItem, c));
            }

            return result;
        }

        /// <summary>
        /// Changes the list in place; an empty list is left as it is.
        /// </summary>
        public static void FixupExpression(this IList<ButtonCode> input)
        {
            if (!input.Any())
                return;

            var index = input.Count - 1;
            var lastCode = input[index];

            // A trailing time unit, from Days to Seconds, is stepped over so the code before it is
            // checked, but only when another code exists.
            if (lastCode >= ButtonCode.Days && lastCode <= ButtonCode.Seconds && input.Count > 1)
            {
                --index;
                lastCode = input[index];
            }

            // A dangling operator other than Percent is dropped, so [1, Add] becomes [1].
            if (lastCode.IsCodeOperator() && lastCode != ButtonCode.Percent)
                input.RemoveAt(index);

            // Closes every open bracket; two unmatched LParentheses add two RParentheses. A zero
            // or negative difference adds none.
            var diff = input.ParenthesesDiff();

            for (var i = 0; i < diff; ++i)
                input.Add(ButtonCode.RParentheses);
        }

        /// <summary>
        /// Changes the list in place to suit nextCode: with [1, Add] and Multiply next, Add is
        /// removed, so the earlier operator does not stay beside the new one.
        /// </summary>
        public static void InputFixup(this IList<ButtonCode> input, ButtonCode nextCode)
        {
            if (!input.Any())
                return;

            var lastCode = input.LastOrDefault();

            if (nextCode.IsCodeOperator() && lastCode.IsCodeOperator() && lastCode != ButtonCode.Percent)
            {
                input.RemoveAt(input.Count - 1);
                return;
            }

            if (nextCode == ButtonCode.DecimalSeparator || nextCode == ButtonCode.TimeSeparator)
            {
                // DecimalSeparator or TimeSeparator straight after an operator gets a leading Zero,
                // so "1+" followed by DecimalSeparator becomes "1+0.".
                if (lastCode.IsCodeOperator())
                    input.Add(ButtonCode.Zero);
            }
        }

        /// <summary>
        /// InputFixup runs first, so the list may be changed even when false is returned, and
        /// lastCode is read after that fixup.
        /// </summary>
        public static bool CanApplyCode(this IList<ButtonCode> input, ButtonCode nextCode)
        {
            input.InputFixup(nextCode);

            var lastCode = input.LastOrDefault();

            if (nextCode == ButtonCode.DecimalSeparator)
            {
                // DecimalSeparator needs a code from Zero to Nine before it and no DecimalSeparator
                // in the current run of such codes.
                if (lastCode < ButtonCode.Zero || lastCode > ButtonCode.Nine || input.OperandDecimalSeparatorCount() > 0)
                    return false;
            }

            if (nextCode == ButtonCode.TimeSeparator)
            {
                // At most two TimeSeparators are allowed per operand, as in h:m:s.
                if (lastCode == ButtonCode.DecimalSeparator || input.OperandTimeSeparatorCount() >= 2)
                    return false;
            }

            if (nextCode == ButtonCode.RParentheses)
            {
                // Rejects empty brackets and a close with no open bracket left, as with
                // [LParentheses] or [1].
                if (lastCode == ButtonCode.LParentheses || input.ParenthesesDiff() <= 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Walks back from the end until an operator; parentheses and DecimalSeparator do not stop
        /// it, so [1, TimeSeparator, 2, TimeSeparator, 3] gives 2.
        /// </summary>
        private static int OperandTimeSeparatorCount(this IList<ButtonCode> input)
        {
            var count = 0;

            if (input.Any())
            {
                for (var i = input.Count - 1; i >= 0; i--)
                {
                    var bc = input.ElementAt(i);

                    if (bc == ButtonCode.TimeSeparator)
                        ++count;
                    else if (bc.IsCodeOperator())
                        break;
                }
            }

            return count;
        }

        /// <summary>
        /// Walks back over codes from Zero to Nine and DecimalSeparator, stopping at any other
        /// code, so [1, Add, 2, DecimalSeparator, 5] gives 1.
        /// </summary>
        private static int OperandDecimalSeparatorCount(this IList<ButtonCode> input)
        {
            var count = 0;

            if (input.Any())
            {
                for (var i = input.Count - 1; i >= 0; i--)
                {
                    var bc = input.ElementAt(i);

                    if (bc == ButtonCode.DecimalSeparator)
                        ++count;
                    else if (bc < ButtonCode.Zero || bc > ButtonCode.Nine)
                        break;
                }
            }

            return count;
        }

        /// <summary>
        /// Counts only and ignores order, so [RParentheses, LParentheses] gives 0.
        /// </summary>
        private static int ParenthesesDiff(this IList<ButtonCode> input)
        {
            var start = input.Count(bc => bc == ButtonCode.LParentheses);
            var end = input.Count(bc => bc == ButtonCode.RParentheses);
            return start - end;
        }
    }
}
