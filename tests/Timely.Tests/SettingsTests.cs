/*
 * End-to-end tests of the settings page, driven through `Session`, which starts the phone
 * in-process with a new data folder each time. Every test sends text commands (`keys`, `tap`,
 * `pick`, `enter`, `switch`, `rotate`, `doubletap`) and checks either the returned screen or the
 * `Printed` log of side effects such as alerts and orientation requests. Typing an expression and
 * then tapping its text opens the settings page. `Restart` keeps the same data folder, so tests
 * that call it check what is stored between runs.
 */
using System;
using Timely.Forms.Code;
using Xunit;

namespace Timely.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void CopiesAndPastesTheDisplay()
        {
            using var session = new Session();
            // Tapping the shown expression `12+3` opens the settings page, and `Copy` closes it.
            Assert.Contains("== SettingsPage", session.Send("keys 12+3", "tap 12+3"));
            Assert.DoesNotContain("== SettingsPage", session.Send("tap Copy"));
            Assert.Contains("\n78 (72)", session.Send("keys c78"));
            Assert.Contains("\n12+3 (72)", session.Send("tap 78", "tap Paste"));
            // The clipboard is written directly, so the next `Paste` gets text containing `#`,
            // which the parser rejects.
            Xamarin.Essentials.Clipboard.SetTextAsync("2#");
            Assert.Contains("• SyntaxError: #", session.Send("tap 12+3", "tap Paste"));
        }

        [Fact]
        public void ShortTimeFormatDecidesHowTimesAreRead()
        {
            using var session = new Session();
            // By default `1:30` is read as minutes and seconds, giving 90 s.
            Assert.Contains("\n90s (", session.Send("keys 1:30=", "tap S"));
            Assert.Contains("Short time format: HH:MM", session.Send("tap 90s", "pick Short time format HH:MM"));
            // With `HH:MM` the same `1:30` is read as 1 hour 30 minutes, so 3600 + 1800 = 5400 s.
            Assert.Contains("\n5400s (", session.Send("tap Copy", "keys c1:30=", "tap S"));
        }

        [Fact]
        public void DecimalPlacesAreTakenFromOneToTen()
        {
            using var session = new Session();
            Assert.Contains("Decimal places: 3", session.Send("keys 1/3=", "tap 1÷3", "enter Decimal places 3"));
            // 11 is outside 1 to 10, so the stored value stays 3.
            Assert.Contains("Decimal places: 3", session.Send("enter Decimal places 11"));
            // With three places, one third is shown as 0.333.
            Assert.Contains("\n0.333 (", session.Send("keys 1/3="));
        }

        [Fact]
        public void DigitGroupingGroupsTheResultAndTheExpression()
        {
            using var session = new Session();
            // Grouping is checked on both the expression line and the result line.
            Assert.Contains("\n1,234,567 (30)\n1,234,567 (", session.Send("keys 12", "tap 12", "switch Digit grouping", "keys c1234567="));
        }

        [Fact]
        public void PortraitLockHoldsThePhoneInPortrait()
        {
            using var session = new Session();
            // Orientation requests go only to the `Printed` log, so the lock is checked there, and
            // `rotate` is checked on the screen.
            session.Send("keys 12", "tap 12", "switch Portrait lock");
            Assert.Contains("orientation: Portrait", session.Printed);
            Assert.Contains("== MainPage portrait", session.Send("rotate"));
            session.Send("switch Portrait lock");
            Assert.Contains("orientation: Unspecified", session.Printed);
            Assert.Contains("== MainPage landscape", session.Send("rotate"));
        }

        [Fact]
        public void TheTitleShowsTheVersionAndTheClockTheHour()
        {
            using var session = new Session();
            // The hour emoji is worked out from the local time when the assertion runs.
            Assert.Contains(DateTime.Now.ToHourEmoji(), session.Send("keys 12", "tap 12"));
            session.Send("doubletap Timely Calculator");
            Assert.Contains("alert: Version: 1.0.0 (0) [Ok]", session.Printed);
        }

        [Fact]
        public void ThemeTogglesCircularKeysAndIsKeptAcrossARestart()
        {
            using var session = new Session();
            // Circular keys are drawn with round brackets and square keys with square brackets.
            Assert.Contains("(7) (8) (9) (×)", session.Send("keys 12", "tap 12", "tap Theme"));
            session.Restart();
            Assert.Contains("(7) (8) (9) (×)", session.Screen);
            Assert.Contains("[7] [8] [9] [×]", session.Send("keys 12", "tap 12", "tap Theme"));
        }

        [Fact]
        public void CellsTakeTheTextColourOfTheLightOrDarkTheme()
        {
            using var session = new Session();
            var light = session.Send("keys 12", "tap 12");
            Assert.Contains("Digit grouping: off #191919", light);
            Assert.Contains("Decimal places: 6 #191919", light);
            // `--night` starts the phone in its dark mode, using the same data folder.
            session.Restart("--night");
            var dark = session.Send("keys 12", "tap 12");
            Assert.Contains("Digit grouping: off #FFFFFF", dark);
            Assert.Contains("Decimal places: 6 #FFFFFF", dark);
            // The `History` cell shows that the colour reaches cells other than the settings
            // values.
            Assert.Contains("History #FFFFFF", dark);
        }

        [Fact]
        public void RatesTheAppAndSendsFeedbackWithTheLastError()
        {
            using var session = new Session();
            session.Send("keys 12", "tap 12", "tap Rate app");
            Assert.Contains("store page: market://details?id=YOUR_ANDROID_PACKAGE_ID", session.Printed);
            session.Send("tap 12", "tap Send feedback");
            // `Printed` is not passed through `Shown`, so line ends here are `Environment.NewLine`
            // rather than `\n`.
            Assert.Contains($"mail to support@calculator.example: Feedback 👍{Environment.NewLine}{Environment.NewLine}", session.Printed);
            // `*5` with nothing before it fails with a stack error, which then goes into the
            // feedback text along with the input.
            session.Send("keys c*5=", "tap Error", "tap Send feedback");
            Assert.Contains($"Feedback 👍{Environment.NewLine}Last error: Stack empty.{Environment.NewLine}Input: 11,5", session.Printed);
        }

        [Fact]
        public void SettingsAreKeptAcrossARestart()
        {
            using var session = new Session();
            // One setting of each kind (pick, entry, two switches) is changed before the restart.
            session.Send("keys 12", "tap 12", "pick Short time format HH:MM", "enter Decimal places 2", "switch Digit grouping", "switch Portrait lock");
            session.Restart();
            var screen = session.Send("keys 12", "tap 12");
            Assert.Contains("Short time format: HH:MM", screen);
            Assert.Contains("Decimal places: 2", screen);
            Assert.Contains("Digit grouping: on", screen);
            Assert.Contains("Portrait lock: on", screen);
        }
    }
}
