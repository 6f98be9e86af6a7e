/*
 * Converts between characters and ButtonCode values, and exposes the separator characters.
 */
using Timely.Calculator;

namespace Timely.Forms.Services
{
    public interface IButtonService
    {
        char DecimalSeparator { get; }
        char GroupSeparator { get; }
        char TimeSeparator { get; }
        bool TryGetCode(char c, out ButtonCode code);
        bool TryGetChar(ButtonCode code, out char c);
    }
}
