/*
 * Holds one finished calculation: the keys pressed, the expression text shown, its result and the
 * result it continued from, all set once in the constructor.
 */
namespace Timely.Forms.Code
{
    using System.Collections.Generic;
    using Timely.Calculator;

    public class Calculation
    {
        /// <summary>
        /// Stored as passed in, not copied, so later changes to the caller's list show here too.
        /// </summary>
        public readonly IList<ButtonCode> Input;
        private readonly Warp _previous;

        public Calculation(Warp previous, Warp result, IList<ButtonCode> input, string expression)
        {
            Input = input;
            Expression = expression;
            _previous = previous;
            Result = result;
        }

        public string Expression { get; }

        public Warp Result { get; }

        /// <summary>The result that this calculation continued from, if any.</summary>
        public Warp Previous => _previous;
    }
}
