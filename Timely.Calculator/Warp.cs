using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Timely.Calculator
{
    /// <summary>A value in a warp (either a <see cref="Nullable{TimeSpan}"/> OR a <see cref="Nullable{Double}"/>).</summary>
    [SuppressMessage("Style", "CA1310:Specify StringComparison for correctness",
        Justification = "<Pending>")]
    public class Warp : IFormattable, IEquatable<Warp>
    {
        #region Fields

        private readonly char _timeSeparator;

        private readonly TimeSpan? _timeSpan;

        private readonly double? _number;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="Warp"/> class.</summary>
        public Warp(double value)
        {
            _timeSpan = null;
            _number = value;
        }

        /// <summary>Initializes a new instance of the <see cref="Warp"/> class.</summary>
        public Warp(TimeSpan value, char timeSeparator)
        {
            _timeSeparator = timeSeparator;
            _timeSpan = value;
            _number = null;
        }

        #endregion

        #region Methods

        /// <summary>Gets the <see cref="Nullable{TimeSpan}"/> value in this warp (that could have been null).</summary>
        public TimeSpan? GetTimeSpan()
        {
            return _timeSpan;
        }

        /// <summary>Gets the <see cref="Nullable{Double}"/> value in this warp (that could have been null).</summary>
        public double? GetNumber()
        {
            return _number;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return _timeSpan.HasValue ? TimeSpanToString() : NumberToString();
        }

        /// <summary>Convert to <see cref="string"/>.</summary>
        /// <param name="format">Formats the string as (only supported by <see cref="TimeSpan" />):
        /// <para/> "D": 0d 2h 6m 50s, "H": 2h 6m 50s, "M": 126m 50s, "S": 7610s, null/empty defaults to "HH:MM:SS"
        /// <para/>All formats remove unnecessary second/minutes/hours.
        /// </param>
        /// <param name="decimals">The number of decimal places on the final number.</param>
        /// <param name="timeShortFormat">The style used when no format is given.</param>
        /// <returns>The <see cref="string"/> representation of this <see cref="Warp"/> instance.</returns>
        public string ToString(string format, int decimals, TimeShortFormatType timeShortFormat)
        {
            if (!_timeSpan.HasValue && !_number.HasValue) return string.Empty;
            if (!_timeSpan.HasValue) return NumberToString(format, null, decimals);
            
            if (string.IsNullOrEmpty(format)) return TimeSpanToString(timeShortFormat);

            var ts = RoundToNearestSecond(_timeSpan.Value);
            var sb = new StringBuilder();
            switch (format)
            {
                case "D":
                    sb.AppendFormat("{0}d ", ts.Days);
                    if (ts.Hours > 0) sb.AppendFormat("{0}h ", ts.Hours);
                    if (ts.Minutes > 0) sb.AppendFormat("{0}m ", ts.Minutes);
                    if (ts.Seconds > 0) sb.AppendFormat("{0}s ", ts.Seconds);
                    break;
                case "H":
                    sb.AppendFormat("{0}h ", ts.Days * 24 + ts.Hours);
                    if (ts.Minutes > 0) sb.AppendFormat("{0}m ", ts.Minutes);
                    if (ts.Seconds > 0) sb.AppendFormat("{0}s ", ts.Seconds);
                    break;
                case "M":
                    sb.AppendFormat("{0}m ", ts.Days * 24 * 60 + ts.Hours * 60 + ts.Minutes);
                    if (ts.Seconds > 0) sb.AppendFormat("{0}s ", ts.Seconds);
                    break;
                case "S":
                    sb.AppendFormat("{0}s ",
                        ts.Days * 24 * 60 * 60 + ts.Hours * 60 * 60 + ts.Minutes * 60 + ts.Seconds);
                    break;
                default:
                    break;
            }

            // Remove last space.
            if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
            return sb.Length > 0 ? sb.ToString() : 0.ToString();
        }

        /// <inheritdoc />
        public string ToString(string format, IFormatProvider provider) =>
          _timeSpan?.ToString(format, provider) ?? NumberToString(format, provider);

        /// <inheritdoc />
        public bool Equals(Warp other) =>
          other != null && _number == other.GetNumber() && _timeSpan == other.GetTimeSpan();

        /// <inheritdoc />
        public override bool Equals(object obj) =>
          obj != null && obj.GetType() == GetType() && (ReferenceEquals(this, obj) || Equals(obj as Warp));

        /// <inheritdoc />
        public override int GetHashCode() => (_number, _timeSpan).GetHashCode();

        #endregion

        #region Private methods

        private string NumberToString(string format = "", IFormatProvider provider = null, int? decimals = null)
        {
            var finalStr = string.Empty;
            var value = decimals != null ? Math.Round(_number ?? 0, decimals.Value) : _number;
            if (provider != null) finalStr = value?.ToString(format, provider);
            else if (!string.IsNullOrEmpty(format)) finalStr = value?.ToString(format);
            else finalStr = value?.ToString();

            // Apply easter eggs.
            if (_number == 128020) finalStr += "🐔";
            else if (_number == 127797) finalStr += "🌵";
            else if (DateTime.Today.Day == 25 && DateTime.Today.Month == 12) finalStr += "🎄";
            else if (_number == 1998 && DateTime.Today.Day == 3 && DateTime.Today.Month == 9) finalStr += "🎂";
            return finalStr;
        }

        private string TimeSpanToString(TimeShortFormatType timeShortFormat = TimeShortFormatType.MmSs)
        {
            if (!_timeSpan.HasValue) return string.Empty;

            var ts = RoundToNearestSecond(_timeSpan.Value);

            var seconds = Math.Abs(ts.Seconds);
            var minutes = Math.Abs(ts.Minutes);
            var hours = Math.Abs(ts.Hours);
            var daySpan = Math.Abs(ts.Days);
            if (daySpan > 0) hours += 24 * daySpan;
            var sign = _timeSpan.Value.Ticks >= 0 ? string.Empty : "-";

            if (timeShortFormat == TimeShortFormatType.HhMm)
            {
                if (hours > 0 || minutes > 0)
                {
                    return seconds != 0
                        ? string.Format("{0}{1:00}:{2:00}:{3:00}", sign, hours, minutes, seconds)
                        : string.Format("{0}{1:00}:{2:00}", sign, hours, minutes);
                }

                return string.Format("{0}{1:0}", sign, seconds);
            }

            if (hours > 0) return string.Format("{0}{1:00}:{2:00}:{3:00}", sign, hours, minutes, seconds);
            if (minutes > 0) return string.Format("{0}{1:00}:{2:00}", sign, minutes, seconds);
            if (seconds > 0) return string.Format("{0}{1:0}", sign, seconds);
            return 0.ToString();
        }

        private static TimeSpan RoundToNearestSecond(TimeSpan ts)
        {
            var milliseconds = Math.Abs(ts.Milliseconds);
            return 1000 - milliseconds > 500
                ? new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds)
                : new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds + (ts.Ticks > 0 ? 1 : -1));
        }
        #endregion
    }
}
