namespace Timely.Calculator
{
    /// <summary>
    /// Marks what the operator stack holds: an operation or a bracket.
    /// </summary>
    interface ISymbol
    {
    }
}
