/*
 * Maps calculator button codes to the characters shown for them, and typed characters back to
 * codes. The decimal and group separators come from the current culture and the time separator
 * from the localisation service. Both lookups are built once in the constructor, and the character
 * lookup also accepts '/', '*', 'x' and 'X' for operators.
 */
namespace Timely.Forms.Services
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Timely.Calculator;
    using Xamarin.Forms;

    public class ButtonService : IButtonService
    {
        private readonly IDictionary<ButtonCode, char> _codeLookup;
        private readonly IDictionary<char, ButtonCode> _charLookup;

        public ButtonService()
        {
            // Only the first character of each culture separator is kept, since every key maps to
            // a single character.
            DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            GroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator[0];
            TimeSeparator = DependencyService.Get<ILocalise>().TimeSeparator();

            // The separator properties are set first because the entries below read them.
            _codeLookup = new Dictionary<ButtonCode, char>
            {
                { ButtonCode.Zero, '0' },
                { ButtonCode.One, '1' },
                { ButtonCode.Two, '2' },
                { ButtonCode.Three, '3' },
                { ButtonCode.Four, '4' },
                { ButtonCode.Five, '5' },
                { ButtonCode.Six, '6' },
                { ButtonCode.Seven, '7' },
                { ButtonCode.Eight, '8' },
                { ButtonCode.Nine, '9' },

                { ButtonCode.Divide, '÷' },
                { ButtonCode.Multiply, '×' },
                { ButtonCode.Add, '+' },
                { ButtonCode.Subtract, '-' },
                { ButtonCode.Percent, '%' },

                { ButtonCode.DecimalSeparator, DecimalSeparator },
                { ButtonCode.GroupSeparator, GroupSeparator },
                { ButtonCode.TimeSeparator, TimeSeparator },

                { ButtonCode.LParentheses, '(' },
                { ButtonCode.RParentheses, ')' },
            };

            // A character on two keys, as '.' for the group and time separators in da-DK, types the later key.
            _charLookup = _codeLookup.GroupBy(e => e.Value).ToDictionary(g => g.Key, g => g.Last().Key);
            // These aliases go only into the character lookup, so TryGetChar still returns '÷' and
            // '×'. Dictionary.Add throws if a culture separator is already one of these
            // characters.
            _charLookup.Add('/', ButtonCode.Divide);
            _charLookup.Add('*', ButtonCode.Multiply);
            _charLookup.Add('x', ButtonCode.Multiply);
            _charLookup.Add('X', ButtonCode.Multiply);
        }

        public char DecimalSeparator { get; private set; }

        public char GroupSeparator { get; private set; }

        public char TimeSeparator { get; private set; }

        public bool TryGetCode(char c, out ButtonCode code)
        {
            // On failure the code is left as Zero, so callers must check the return value.
            code = ButtonCode.Zero;
            if (_charLookup.ContainsKey(c))
            {
                code = _charLookup[c];
                return true;
            }

            return false;
        }

        public bool TryGetChar(ButtonCode code, out char c)
        {
            // On failure the character is '\0'.
            c = '\0';
            if (_codeLookup.ContainsKey(code))
            {
                c = _codeLookup[code];
                return true;
            }

            return false;
        }
    }
}
