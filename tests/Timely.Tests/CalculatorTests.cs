/*
 * Unit tests that evaluate expressions with Tardis and check the Warp it returns as a number, as a
 * TimeSpan or as formatted text. The Evaluate helper builds a TardisConfig from a short time style
 * and an optional previous result. The Show helper formats a Warp and strips any 🎄 from the text.
 * The constructor sets the current culture to the invariant one; xUnit runs it before every test,
 * so the separators match the Culture handed to Tardis.
 */
using System;
using System.Globalization;
using Timely.Calculator;
using Xunit;

namespace Timely.Tests
{
    public class CalculatorTests
    {
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        public CalculatorTests()
        {
            CultureInfo.CurrentCulture = Culture;
        }

        /// <summary>
        /// Defaults to the minutes-and-seconds style with no previous result, and always uses ':'
        /// as the time separator.
        /// </summary>
        private static Warp Evaluate(string expression, TimeShortFormatType format = TimeShortFormatType.MmSs, Warp previous = null)
        {
            var config = new TardisConfig { TimeShortFormat = format, PreviousResult = previous };
            return new Tardis(Culture, ':').Evaluate(expression.AsSpan(), config);
        }

        /// <summary>
        /// Decimals default to 6 and the style to MmSs; every 🎄 is removed so that only the figures
        /// are compared.
        /// </summary>
        private static string Show(Warp warp, string format = null, TimeShortFormatType style = TimeShortFormatType.MmSs, int decimals = 6) =>
            warp.ToString(format, decimals, style).Replace("🎄", string.Empty);

        [Fact]
        public void EvaluatesAnExpressionMixingDurationsAndNumbers()
        {
            // 1:30 is 90 seconds, and 45 added to it counts as seconds, giving 135 seconds, shown
            // as 02:15.
            Assert.Equal("02:15", Show(new Tardis(Culture, ':').Evaluate("1:30+45".AsSpan())));
        }

        [Fact]
        public void FormatsAResult()
        {
            // D breaks the span into days, hours, minutes and seconds.
            Assert.Equal("1d 2h 3m 4s", Show(new Warp(new TimeSpan(1, 2, 3, 4), ':'), "D"));
        }

        /// <summary>
        /// 8-3-2 is (8-3)-2 = 3, and × binds before +. A trailing percent is taken of the left
        /// operand, so 200+10% is 200+20. Between two numbers % is the remainder, so 10%3 = 1 and
        /// 10%-3 = 1, but after × it is a fraction, so 50×10% = 5. A minus at the start or after an
        /// operator negates the number that follows. 1,000 reads as 1000 because the invariant
        /// culture groups digits with commas.
        /// </summary>
        [Theory]
        [InlineData("8-3-2", 3)]
        [InlineData("2+3×4", 14)]
        [InlineData("200+10%", 220)]
        [InlineData("200-10%", 180)]
        [InlineData("10%3", 1)]
        [InlineData("50×10%", 5)]
        [InlineData("2×-3", -6)]
        [InlineData("(1+2)×3", 9)]
        [InlineData("2×(3-(4-1))", 0)]
        [InlineData("(3-1)", 2)]
        [InlineData("-3-1", -4)]
        [InlineData("10%-3", 1)]
        [InlineData("2×-3-1", -7)]
        [InlineData("1,000+1", 1001)]
        public void NumbersFollowPrecedenceAndAssociativity(string expression, double expected)
        {
            Assert.Equal(expected, Evaluate(expression).GetNumber());
        }

        /// <summary>
        /// In MmSs a two-part time is minutes:seconds, and in HhMm it is hours:minutes. A single
        /// digit after a colon counts as tens, so 1:3 equals 1:30 and 1:2:3 is 1:20:30. The
        /// suffixes m, h and s set the unit. A bare number added to a duration counts as seconds,
        /// so 1:00+30 is 90 seconds, and 1:00÷30 is 60/30 = 2 seconds. Multiplying two durations
        /// keeps a duration, so 2s×3s = 6s.
        /// </summary>
        [Theory]
        [InlineData("1:30", TimeShortFormatType.MmSs, 0, 1, 30)]
        [InlineData("1:3", TimeShortFormatType.MmSs, 0, 1, 30)]
        [InlineData("1:2:3", TimeShortFormatType.MmSs, 1, 20, 30)]
        [InlineData("1:30", TimeShortFormatType.HhMm, 1, 30, 0)]
        [InlineData("1:3", TimeShortFormatType.HhMm, 1, 30, 0)]
        [InlineData("90m", TimeShortFormatType.MmSs, 1, 30, 0)]
        [InlineData("2h", TimeShortFormatType.MmSs, 2, 0, 0)]
        [InlineData("45s", TimeShortFormatType.MmSs, 0, 0, 45)]
        [InlineData("-(1:00)", TimeShortFormatType.MmSs, 0, -1, 0)]
        [InlineData("1:00+30", TimeShortFormatType.MmSs, 0, 1, 30)]
        [InlineData("1:00÷30", TimeShortFormatType.MmSs, 0, 0, 2)]
        [InlineData("2s×3s", TimeShortFormatType.MmSs, 0, 0, 6)]
        public void DurationsAreReadFromTimeEntryAndSuffixes(string expression, TimeShortFormatType format, int h, int m, int s)
        {
            Assert.Equal(new TimeSpan(h, m, s), Evaluate(expression, format).GetTimeSpan());
        }

        [Fact]
        public void ADurationDividedByADurationIsANumber()
        {
            // Dividing a duration by a duration gives a plain number: 60 s / 30 s = 2, with no
            // TimeSpan.
            var result = Evaluate("1:00÷0:30");
            Assert.Null(result.GetTimeSpan());
            Assert.Equal(2, result.GetNumber());
        }

        [Fact]
        public void ContinuesFromAPreviousResult()
        {
            // An expression that starts with an operator continues from the previous result: 10+5
            // = 15, 1 min × 2 = 2 min, and 10% after 50 gives 5.
            Assert.Equal(15, Evaluate("+5", previous: new Warp(10)).GetNumber());
            Assert.Equal(TimeSpan.FromMinutes(2), Evaluate("×2", previous: new Warp(TimeSpan.FromMinutes(1), ':')).GetTimeSpan());
            Assert.Equal(5, Evaluate("10%", previous: new Warp(50)).GetNumber());
            // An input of just 0 returns the previous 90 seconds; with no previous result it stays
            // 0.
            Assert.Equal(TimeSpan.FromSeconds(90), Evaluate("0", previous: new Warp(TimeSpan.FromSeconds(90), ':')).GetTimeSpan());
            Assert.Equal(0, Evaluate("0").GetNumber());
        }

        [Fact]
        public void InvalidInputThrows()
        {
            var tardis = new Tardis(Culture, ':');
            // Empty input and an unknown character throw ArgumentException, while a closing
            // bracket with no opening one throws InvalidOperationException.
            Assert.Throws<ArgumentException>(() => tardis.Evaluate(ReadOnlySpan<char>.Empty));
            Assert.Throws<ArgumentException>(() => tardis.Evaluate("1+a".AsSpan()));
            Assert.Throws<InvalidOperationException>(() => tardis.Evaluate("1)".AsSpan()));
        }

        /// <summary>
        /// MmSs shows mm:ss when there are no hours, and seconds alone show as a bare number in
        /// both styles. HhMm drops zero seconds, so 1:48:00 shows as 01:48, but keeps them
        /// otherwise. 26 hours stay hours rather than becoming days, and a negative span gets a
        /// leading minus.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 48, TimeShortFormatType.MmSs, "01:48")]
        [InlineData(0, 0, 45, TimeShortFormatType.MmSs, "45")]
        [InlineData(1, 48, 0, TimeShortFormatType.HhMm, "01:48")]
        [InlineData(1, 2, 3, TimeShortFormatType.HhMm, "01:02:03")]
        [InlineData(0, 0, 45, TimeShortFormatType.HhMm, "45")]
        [InlineData(26, 3, 4, TimeShortFormatType.MmSs, "26:03:04")]
        [InlineData(0, -1, -30, TimeShortFormatType.MmSs, "-01:30")]
        public void ShortTimeStyles(int h, int m, int s, TimeShortFormatType style, string expected)
        {
            Assert.Equal(expected, Show(new Warp(new TimeSpan(h, m, s), ':'), style: style));
        }

        /// <summary>
        /// For 1d 2h 3m 4s, H folds the day into hours (24+2 = 26h), M gives 26×60+3 = 1563m, and S
        /// gives 1563×60+4 = 93784s.
        /// </summary>
        [Theory]
        [InlineData("H", "26h 3m 4s")]
        [InlineData("M", "1563m 4s")]
        [InlineData("S", "93784s")]
        public void BreakdownFormats(string format, string expected)
        {
            Assert.Equal(expected, Show(new Warp(new TimeSpan(1, 2, 3, 4), ':'), format));
        }

        [Fact]
        public void RoundsToTheNearestSecond()
        {
            // Fractions of a second round to the nearest second: 89.6 s shows 01:30, 89.4 s shows
            // 01:29, and 59.5 s becomes 60s.
            Assert.Equal("01:30", Show(new Warp(TimeSpan.FromSeconds(89.6), ':')));
            Assert.Equal("01:29", Show(new Warp(TimeSpan.FromSeconds(89.4), ':')));
            Assert.Equal("60s", Show(new Warp(TimeSpan.FromSeconds(59.5), ':'), "S"));
        }

        [Fact]
        public void NumbersTakeDecimalsAndFormats()
        {
            // The decimals argument cuts 1/3 to 0.333, and a custom number format adds group
            // separators and shows only the decimals needed.
            Assert.Equal("0.333", Show(new Warp(1d / 3), decimals: 3));
            Assert.Equal("1,234,567.5", Show(new Warp(1234567.5), "#,##0.##########"));
        }
    }
}
