/*
 * Evaluates a calculator expression of numbers and times in a shunting-yard pass. Operands are
 * read into constant expressions on one stack, while operators and brackets wait on another.
 * EvaluateWhile pops an operator with its operands into a combined expression whenever precedence
 * or a closing bracket calls for it. After the last character, the remaining operators are
 * reduced, and the top expression is compiled, run and wrapped in a Warp as a time span or a
 * number. Both stacks belong to the instance and Evaluate clears them on entry, so an instance
 * handles one evaluation at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Timely.Calculator
{
    public class TardisConfig
    {
        /// <summary>
        /// Each read builds a new config with the MmSs short format and no previous result, so
        /// changing it never affects later defaults.
        /// </summary>
        public static TardisConfig Default => new TardisConfig
        {
            TimeShortFormat = TimeShortFormatType.MmSs,
        };
        public TimeShortFormatType TimeShortFormat { get; set; }
        public Warp PreviousResult { get; set; }
    }
    public class Tardis
    {
        /// <summary>
        /// Formatted with the current culture; an input equal to this text while a previous result
        /// sits on the stack skips parsing and returns that result unchanged.
        /// </summary>
        public static readonly string ZeroString = 0.ToString();

        private readonly char _timeSeparator;
        private readonly char _groupSeparator;
        private readonly CultureInfo _culture;
        private readonly char _parenLeft = '(';
        private readonly char _parenRight = ')';
        private readonly char _hourFormat = 'h';
        private readonly char _minuteFormat = 'm';
        private readonly char _secondFormat = 's';
        private readonly Stack<Expression> _expressionStack = new Stack<Expression>();
        private readonly Stack<ISymbol> _operatorStack = new Stack<ISymbol>();
        private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(byte),
            typeof(short),
            typeof(ushort),
            typeof(int),
            typeof(uint),
            typeof(long),
            typeof(ulong),
            typeof(float),
            typeof(double),
            typeof(decimal),
        };

        public Tardis(CultureInfo culture, char timeSeparator)
        {
            _culture = culture;
            _timeSeparator = timeSeparator;
            // Only the first character is kept; Evaluate skips it and spaces between tokens.
            _groupSeparator = culture.NumberFormat.PercentGroupSeparator[0];
        }

        /// <summary>
        /// Throws ArgumentException for an empty span or an unknown character; a null config means
        /// the default.
        /// </summary>
        public Warp Evaluate(ReadOnlySpan<char> expressionSpan, TardisConfig config = null)
        {
            if (expressionSpan.Length == 0)
            {
                throw new ArgumentException("Expression span cannot be empty!");
            }

            if (config == null)
            {
                config = TardisConfig.Default;
            }

            _operatorStack.Clear();
            _expressionStack.Clear();

            var previousResult = config.PreviousResult;
            if (previousResult != null)
            {
                // Seeding the stack lets input continue from the previous result. With 50 before
                // it, '+5' becomes 50 + 5 = 55, while a lone '5' leaves 5 on top, and only the top
                // is returned.
                if (previousResult.GetNumber().HasValue)
                {
                    _expressionStack.Push(Expression.Constant(previousResult.GetNumber().Value, typeof(double)));
                }
                else if (previousResult.GetTimeSpan().HasValue)
                {
                    _expressionStack.Push(Expression.Constant(new Flux(previousResult.GetTimeSpan().Value)));
                }
            }

            Warp result = null;

            if (!expressionSpan.SequenceEqual(ZeroString.AsSpan()) || _expressionStack.Any() == false)
            {
                for (var i = 0; i < expressionSpan.Length;)
                {
                    var currentChar = expressionSpan[i];
                    // The time separator may start an operand, so ':30' reads as thirty seconds in
                    // the MmSs format.
                    if (char.IsDigit(currentChar) || currentChar == _timeSeparator)
                    {
                        _expressionStack.Push(ReadOperand(expressionSpan, config.TimeShortFormat, ref i));
                    }
                    else if (Operation.IsDefined(currentChar))
                    {
                        // '+' or '-' is unary at the start, or right after another operator, when
                        // operands and pending binary operators are equal in count. In 2×-3, one
                        // operand and one operator precede the '-'; brackets, unary minus and a
                        // percentage take no operand of their own, so they are not counted.
                        if ((Operation.IsOp(currentChar, Operation.Subtraction) || Operation.IsOp(currentChar, Operation.Addition))
                                && (_expressionStack.Count == 0 || _expressionStack.Count == _operatorStack.Count(s => s is Operation o && o.NumberOfOperands == 2 && o != Operation.Percentage)))
                        {
                            if (Operation.IsOp(currentChar, Operation.Subtraction))
                            {
                                i++;
                                _operatorStack.Push(Operation.UnaryMinus);
                                continue;
                            }
                            // A leading '+' with nothing on the stack is skipped; otherwise it
                            // goes on to be read as a binary Addition.
                            if (Operation.IsOp(currentChar, Operation.Addition) && _expressionStack.Count == 0)
                            {
                                i++;
                                continue;
                            }
                        }

                        if (Operation.IsOp(currentChar, Operation.Percentage))
                        {
                            i++;

                            // A '%' followed by a digit, the time separator, '-' or '(' is modulo,
                            // so 10%3 gives 1; otherwise it is a percentage of what precedes it.
                            // Neither push reduces pending operators first, so EvaluateWhile later
                            // finds a pending + or − beneath the percentage.
                            if (i < expressionSpan.Length)
                            {
                                if (char.IsDigit(expressionSpan[i])
                                        || expressionSpan[i] == _timeSeparator
                                        || Operation.IsOp(expressionSpan[i], Operation.Subtraction)
                                        || expressionSpan[i] == _parenLeft)
                                {
                                    _operatorStack.Push(Operation.Modulo);
                                    continue;
                                }
                            }

                            _operatorStack.Push(Operation.Percentage);

                        }
                        else
                        {
                            var currentOperation = ReadOperation(expressionSpan, ref i);

                            // Reduces every waiting operator of equal or higher precedence before
                            // pushing, which makes operators left-associative. So 8-3-2 applies
                            // 8-3 first and gives 3, while in 2+3×4 the + waits until the end,
                            // giving 14.
                            EvaluateWhile(() => _operatorStack.Count > 0 && _operatorStack.Peek() != Parentheses.Left
                                                && currentOperation.Precedence <= ((Operation)_operatorStack.Peek()).Precedence);

                            _operatorStack.Push(currentOperation);
                        }
                    }
                    else if (currentChar == _parenLeft)
                    {
                        i++;
                        _operatorStack.Push(Parentheses.Left);

                        // A '-' right after '(' is always unary, so (-3) is negative three.
                        if (i < expressionSpan.Length && Operation.IsOp(expressionSpan[i], Operation.Subtraction))
                        {
                            i++;
                            _operatorStack.Push(Operation.UnaryMinus);
                        }
                    }
                    else if (currentChar == _parenRight)
                    {
                        i++;
                        // Reduces back to the nearest '(' and then removes it; if there is no '('
                        // the operator stack ends up empty and Pop throws
                        // InvalidOperationException.
                        EvaluateWhile(() => _operatorStack.Count > 0 && _operatorStack.Peek() != Parentheses.Left);

                        _operatorStack.Pop();
                    }
                    else if (currentChar == ' ' || currentChar == _groupSeparator)
                    {
                        i++;
                    }
                    else
                    {
                        throw new ArgumentException($"Encountered invalid character {currentChar}", nameof(expressionSpan));
                    }
                }
            }

            // Operators still waiting after the last character are applied from the top down.
            EvaluateWhile(() => _operatorStack.Count > 0);

            // The whole stack, not just its top, decides whether the top is compiled as a Flux or
            // a double delegate; only the Flux case passes the time separator on to the Warp.
            if (_expressionStack.Any(e => e.Type == typeof(Flux)))
            {
                result = new Warp(Expression.Lambda<Func<Flux>>(_expressionStack.Pop()).Compile()().Capacitor, _timeSeparator);
            }
            else
            {
                result = new Warp(Expression.Lambda<Func<double>>(_expressionStack.Pop()).Compile()());
            }

            return result;
        }

        /// <summary>
        /// Pops operators while the caller's condition holds, such as until a '(' or a lower
        /// precedence, and pushes each resulting expression.
        /// </summary>
        private void EvaluateWhile(Func<bool> condition)
        {
            while (condition())
            {
                var op = (Operation)_operatorStack.Pop();
                var expressions = new Expression[op.NumberOfOperands];

                var lastIndex = op.NumberOfOperands - 1;

                // The right operand is on top, so the array is filled from its last slot: for 8-3
                // the 3 goes to index 1 and the 8 to index 0.
                for (var index = lastIndex; index >= 0; index--)
                {
                    if (op == Operation.Percentage)
                    {
                        // The base is peeked, not popped, so it remains for the pending + or -:
                        // 200-10% gives 200-20 = 180. With no operand, or a pending × or ÷, the
                        // base is 1, so 50×10% is 50 × 0.1 = 5. With no operator pending, the base is
                        // the previous result: 10% after 50 is 5.
                        var expr = index == lastIndex ? _expressionStack.Pop()
                            : _expressionStack.Count < 1 || _operatorStack.FirstOrDefault() == Operation.Multiplication || _operatorStack.FirstOrDefault() == Operation.Division ? Expression.Constant(1d)
                            : _expressionStack.Peek();
                        expressions[index] = expr;
                    }
                    else
                    {
                        expressions[index] = _expressionStack.Pop();
                    }
                }

                // Nothing is evaluated here; the stack gains a larger expression tree that is
                // compiled only at the end of Evaluate.
                _expressionStack.Push(op.Apply(expressions));
            }
        }

        /// <summary>
        /// Consumes the run of digits, culture separators, the time separator and the letters h, m
        /// and s, leaving idx at the first other character, and returns one constant.
        /// </summary>
        private Expression ReadOperand(ReadOnlySpan<char> span, TimeShortFormatType timeShortFormat, ref int idx)
        {
            var formatDecimalSeparator = _culture.NumberFormat.NumberDecimalSeparator[0];
            var formatGroupSeparator = _culture.NumberFormat.NumberGroupSeparator[0];
            var idxStart = idx;
            while (idx < span.Length)
            {
                var currentChar = span[idx];

                if (char.IsDigit(currentChar) == false
                        && currentChar != formatDecimalSeparator
                        && currentChar != formatGroupSeparator
                        && currentChar != _timeSeparator
                        && currentChar != _hourFormat
                        && currentChar != _minuteFormat
                        && currentChar != _secondFormat)
                {
                    break;
                }

                idx++;
            }

            var operandSpan = span.Slice(idxStart, idx - idxStart);

            // With a time separator, the last segment is seconds, the one before is minutes and
            // anything earlier is hours, so 1:02:30 is one hour, two minutes and thirty seconds.
            // An empty segment counts as zero, so :45 is 45 seconds.
            if (operandSpan.IndexOf(_timeSeparator) >= 0)
            {
                var lastIdx = operandSpan.LastIndexOf(_timeSeparator);
                var secondToLastIdx = operandSpan.Slice(0, lastIdx).LastIndexOf(_timeSeparator);
                var hasMore = secondToLastIdx >= 0;

                var seconds = 0d;
                var minutes = 0d;
                var hours = 0d;

                var s = operandSpan.Slice(lastIdx + 1);
                seconds = s.Length > 0 ? double.Parse(s) : 0;
                if (s.Length == 1)
                {
                    seconds *= 10; // let's assume a single element means its tens; e.g. :5 means :50 and not 5 seconds
                }


                var m = operandSpan.Slice(secondToLastIdx + 1, lastIdx - secondToLastIdx - 1);
                minutes = m.Length > 0 ? double.Parse(m) : 0;
                // A one-digit minutes segment is scaled only when hours are present, so 1:5:00 is
                // 1:50:00 while in 5:30 the 5 stays five minutes.
                if (m.Length == 1 & hasMore)
                {
                    minutes *= 10; // let's assume a single element means its tens; e.g. :5 means :50 and not 5 minutes
                }

                if (hasMore)
                {
                    var h = operandSpan.Slice(0, secondToLastIdx);
                    hours = h.Length > 0 ? double.Parse(h) : 0;
                }
                else if (timeShortFormat == TimeShortFormatType.HhMm)
                {
                    // In the HhMm format, two segments shift up one place, so 1:30 is one hour
                    // thirty minutes rather than one minute thirty seconds.
                    hours = minutes;
                    minutes = seconds;
                    seconds = 0;
                }

                return Expression.Constant(new Flux(new TimeSpan(ToTicks(hours, minutes, seconds))));
            }
            else
            {
                // Without a time separator, a final h, m or s sets the unit of a whole number, so
                // 90m is ninety minutes. int.Parse rejects anything else before that letter, so
                // 1.5h or 1h30m throws FormatException.
                var lastChar = operandSpan.Length > 0 ? operandSpan[operandSpan.Length - 1] : default;
                if (lastChar == _hourFormat)
                {
                    return Expression.Constant(new Flux(new TimeSpan(
                                                            int.Parse(operandSpan.Slice(0, operandSpan.Length - 1)),
                                                            0,
                                                            0)));
                }
                else if (lastChar == _minuteFormat)
                {
                    return Expression.Constant(new Flux(new TimeSpan(
                                                            0,
                                                            int.Parse(operandSpan.Slice(0, operandSpan.Length - 1)),
                                                            0)));
                }
                else if (lastChar == _secondFormat)
                {
                    return Expression.Constant(new Flux(new TimeSpan(
                                                            0,
                                                            0,
                                                            int.Parse(operandSpan.Slice(0, operandSpan.Length - 1)))));
                }
                // A plain number is parsed with the calculator's culture, allowing its decimal and
                // thousands separators, so 1,234.5 reads as 1234.5 in a culture that uses those
                // separators.
                return Expression.Constant(double.Parse(operandSpan, NumberStyles.Float | NumberStyles.AllowThousands, _culture));
            }
        }

        /// <summary>
        /// Consumes exactly one character; the caller has already checked it with
        /// Operation.IsDefined, so the cast finds it in the map.
        /// </summary>
        private Operation ReadOperation(ReadOnlySpan<char> span, ref int idx)
        {
            var opChar = span[idx];
            idx++;

            return (Operation)opChar;
        }

        private static double HoursToTicks(double hours) => hours * TimeSpan.TicksPerHour;
        private static double MinutesToTicks(double minutes) => minutes * TimeSpan.TicksPerMinute;
        private static double SecondsToTicks(double seconds) => seconds * TimeSpan.TicksPerSecond;
        /// <summary>
        /// Each unit is scaled to ticks as a double and the sum is truncated by the cast, so 1.5
        /// seconds is 15,000,000 ticks.
        /// </summary>
        private static long ToTicks(double hours, double minutes, double seconds) => (long)(HoursToTicks(hours) + MinutesToTicks(minutes) + SecondsToTicks(seconds));

        /// <summary>
        /// An exact type match against Flux, which Operation uses to decide whether a calculation
        /// involves time.
        /// </summary>
        public static bool IsFluxCapacitor(Type type)
        {
            return typeof(Flux) == type;
        }
    }
}
