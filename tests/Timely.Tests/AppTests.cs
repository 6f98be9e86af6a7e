using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Timely.Tests
{
    public class AppTests
    {
        /// <summary>
        /// The keypad as the screen dump lists it: six rows, each key in brackets, and each row
        /// ended by a newline.
        /// </summary>
        private const string Keypad = "[(] [)] [D] [H] [M] [S]\n[C] [⌫] [%] [÷]\n[7] [8] [9] [×]\n[4] [5] [6] [-]\n[1] [2] [3] [+]\n[.] [0] [:] [=]\n";

        /// <summary>
        /// Takes the text of the line just before the keypad's first row and drops the bracketed
        /// number at its end, so "...\n02:15 (72)\n[(] ..." yields "02:15". Because . does not
        /// match a newline, only that one line is captured and the expression line above it is left
        /// out.
        /// </summary>
        private static string Display(string screen) => Regex.Match(screen, @"\n(.*) \(\d+\)\n\[\(\]").Groups[1].Value;

        [Fact]
        public void StartsOnTheCalculatorScreen()
        {
            using var session = new Session();
            // A new session starts on the portrait main page with 0 on the display, followed
            // directly by the keypad, and App Center has already been started with both services.
            Assert.StartsWith("== MainPage portrait\n0 (72)\n" + Keypad, session.Screen);
            Assert.Contains("app center: started Analytics, Crashes", session.Printed);
        }

        [Fact]
        public void CalculatesOnTheKeypad()
        {
            using var session = new Session();
            session.Send("tap 1", "tap :", "tap 3", "tap 0", "tap +", "tap 4", "tap 5", "tap =");
            Assert.Contains("1:30+45 (30)\n02:15 (72)\n", session.Screen);
        }

        [Fact]
        public void TheKeypadKeepsToTheInputRules()
        {
            using var session = new Session();
            // A leading 0 is replaced by the next digit, so tapping 0 and then 5 shows 5.
            Assert.Equal("5", Display(session.Send("tap 0", "tap 5")));
            // A second operator replaces the first one instead of being appended.
            Assert.Equal("5×", Display(session.Send("tap +", "tap ×")));
            // A second point in the same number is dropped, so 0.5 stays 0.5.
            Assert.Equal("5×0.5", Display(session.Send("tap .", "tap 5", "tap .")));
            // Backspace removes only the last 5 and leaves the point in place.
            Assert.Equal("5×0.", Display(session.Send("tap ⌫")));
            Assert.Equal("0", Display(session.Send("tap C")));
            // A third colon in one time entry is dropped, which leaves 1:2:3.
            Assert.Equal("1:2:3", Display(session.Send("tap 1", "tap :", "tap 2", "tap :", "tap 3", "tap :")));
            Assert.Contains("(2+1)×2 (30)\n6 (72)", session.Send("tap C", "tap (", "tap 2", "tap +", "tap 1", "tap )", "tap ×", "tap 2", "tap ="));
            // An unclosed bracket still evaluates, so (2 gives 2.
            Assert.Contains("(2 (30)\n2 (72)", session.Send("tap (", "tap 2", "tap ="));
        }

        [Fact]
        public void TheDisplayFitsItsFontToTheText()
        {
            using var session = new Session();
            // The number after the display text falls from 72 with four characters to 50 with ten.
            Assert.Contains("\n1234 (72)", session.Send("keys 1234"));
            Assert.Contains("\n1234567890 (50)", session.Send("keys 567890"));
        }

        [Fact]
        public void ConvertsAResultWithTheTimeKeys()
        {
            using var session = new Session();
            // Each step computes a result and then presses a time key: 90 shows as 90m, 36 hours
            // as 1d 12h, and 2 as 2d.
            Assert.Equal("90m", Display(session.Send("keys 90=", "tap M")));
            Assert.Equal("1d 12h", Display(session.Send("keys 36:00:00=", "tap D")));
            Assert.Equal("2d", Display(session.Send("keys 2=", "tap D")));
        }

        [Fact]
        public void TypesOnAHardwareKeyboard()
        {
            using var session = new Session();
            // * is read as × and <enter> works as =, so (8-2)*3 gives 6×3 = 18.
            Assert.Equal("18", Display(session.Send("keys (8-2)*3<enter>")));
            // ^C copies the result 12; after c is typed, ^V puts 12 back on the display.
            Assert.Equal("12", Display(session.Send("keys 12^C", "keys c", "keys ^V")));
        }

        [Fact]
        public void ShiftedKeysTypeOperatorsBracketsAndTheTimeSeparator()
        {
            using var session = new Session();
            // Brackets, % and : are typed straight in, while * is shown as ×.
            Assert.Equal("(10%3)×2+1:", Display(session.Send("keys (10%3)*2+1:")));
            // <del> removes the last character, the colon.
            Assert.Equal("(10%3)×2+1", Display(session.Send("keys <del>")));
            Assert.Equal("(10%3)×2+1÷", Display(session.Send("keys /")));
        }

        [Fact]
        public void AFailedCalculationShowsErrorAndIsReported()
        {
            using var session = new Session();
            // An operator with no left operand makes evaluation fail. The display shows Error, and
            // the exception is sent as a crash report with the typed expression as ExpressionText.
            Assert.Equal("Error", Display(session.Send("keys *5=")));
            Assert.Contains("crash report: System.InvalidOperationException: Stack empty. ExpressionText=×5", session.Printed);
            // 2:00 is 120 seconds, and multiplying by 99999999999999 gives about 1.2e16 seconds,
            // beyond TimeSpan's limit of roughly 9.2e11 seconds. The display therefore shows
            // Overflow and an OverflowException is reported.
            Assert.Equal("Overflow", Display(session.Send("keys 2:00*99999999999999=")));
            Assert.Contains("crash report: System.OverflowException", session.Printed);
        }

        [Fact]
        public void TextAndSeparatorsFollowTheLocale()
        {
            using var session = new Session(new CultureInfo("de-DE"));
            Assert.Contains("[,] [0] [:] [=]", session.Screen);
            // Under de-DE a typed point is taken as the decimal comma, so 1.5+1 shows 2,5.
            Assert.Equal("2,5", Display(session.Send("keys 1.5+1=")));
            Assert.Contains("Decimal places: 6", session.Send("tap 1,5+1"));
            using var danish = new Session(new CultureInfo("da-DK"));
            // A Danish session still reads colon-separated times and shows its result with a
            // colon.
            Assert.Equal("02:15", Display(danish.Send("keys 1:30+45=")));
        }

        [Fact]
        public void PastingStopsAtWhiteSpaceAndNamesACharacterWithNoKey()
        {
            using var session = new Session();
            Xamarin.Essentials.Clipboard.SetTextAsync("12+3 45");
            // A paste keeps only the text before the first white space.
            Assert.Equal("12+3", Display(session.Send("keys ^V")));
            Xamarin.Essentials.Clipboard.SetTextAsync("1a");
            // A character that has no key stops the paste, and the display names it as a
            // SyntaxError.
            Assert.Equal("• SyntaxError: a", Display(session.Send("keys ^V")));
        }
    }
}
