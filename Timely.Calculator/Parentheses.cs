/*
 * Bracket markers that Tardis pushes on its operator stack and compares by reference.
 */
namespace Timely.Calculator
{
    sealed class Parentheses : ISymbol
    {
        public static readonly Parentheses Left = new Parentheses();
        public static readonly Parentheses Right = new Parentheses();

        private Parentheses()
        { }
    }
}
