namespace Timely.Calculator
{
    /// <summary><see cref="TimeShortFormatType"/>Specifies the style</summary>
    public enum TimeShortFormatType
    {
        /// <summary>MM:SS style. (108s => 01:48).</summary>
        MmSs,

        /// <summary>HH:MM style. (108min => 01:48)</summary>
        HhMm
    }
}
