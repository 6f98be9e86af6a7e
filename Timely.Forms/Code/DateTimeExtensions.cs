/*
 * Maps a time of day to the clock-face emoji for its hour.
 */
namespace Timely.Forms.Code
{
    using System;

    public static class DateTimeExtensions
    {
        public static string ToHourEmoji(this DateTime dateTime)
        {
            // Hour runs 0 to 23, so 0 and 12 both give the twelve o'clock face, and 15 gives three
            // o'clock.
            return (dateTime.Hour % 12) switch
            {
                0 => "🕛",
                1 => "🕐",
                2 => "🕑",
                3 => "🕒",
                4 => "🕓",
                5 => "🕔",
                6 => "🕕",
                7 => "🕖",
                8 => "🕗",
                9 => "🕘",
                10 => "🕙",
                11 => "🕚",
                _ => string.Empty,
            };
        }
    }
}
