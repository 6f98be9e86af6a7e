/*
 * Tests the calculation history through a Session: after two calculations, each is recalled either
 * from the list shown in landscape or from the History popup.
 */
using Xunit;

namespace Timely.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// The two history rows as listed: each shows the expression with 30 above its result with
        /// 18. The second expression begins with 01:30, the earlier result, in front of the typed
        /// +30.
        /// </summary>
        private const string Rows = "list of 2:\n1:30 (30)\n00:01:30 (18)\n01:30+30 (30)\n00:02:00 (18)\n";

        [Fact]
        public void TheLandscapeListRecallsACalculation()
        {
            using var session = new Session();
            // The list appears only after rotating. Tapping a row replaces the typed 7 with that
            // row's expression, and = then recomputes it to 02:00.
            Assert.DoesNotContain("list of", session.Send("keys 1:30=", "keys +30="));
            Assert.Contains(Rows, session.Send("rotate"));
            Assert.Contains("\n01:30+30 (", session.Send("keys 7", "tap 01:30+30"));
            Assert.Contains("\n01:30+30 (30)\n02:00 (", session.Send("keys ="));
        }

        [Fact]
        public void TheHistoryPopupRecallsAndClears()
        {
            using var session = new Session();
            // Tapping the result 02:00 and then History opens a popup listing the same rows.
            // Tapping 1:30 recalls that expression onto the main page, Clear empties the list, and
            // Close removes the popup.
            var screen = session.Send("keys 1:30=", "keys +30=", "tap 02:00", "tap History");
            Assert.Contains("== HistoryPage\nTimely Calculator (14)\n[Clear] [Close]\n" + Rows, screen);
            Assert.Contains("== MainPage portrait\n1:30 (", session.Send("tap 1:30"));
            Assert.Contains("list of 0:", session.Send("tap Clear"));
            Assert.DoesNotContain("== HistoryPage", session.Send("tap Close"));
            Assert.Contains("\n1:30 (30)\n01:30 (", session.Send("keys ="));
        }
    }
}
