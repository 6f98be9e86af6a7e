/*
 * User preferences, including portrait lock, which ThemeManager turns into a forced orientation on
 * load.
 */
using Timely.Calculator;

namespace Timely.Forms.Services
{
    public interface IPrefService
    {
        bool PortraitLock { get; set; }
        TimeShortFormatType TimeShortFormat { get; set; }
        int Decimals { get; set; }
        bool DigitGrouping { get; set; }
        int DayLengthHours { get; set; }
        int DayLengthMinutes { get; set; }
        int DayLengthSeconds { get; set; }
    }
}
