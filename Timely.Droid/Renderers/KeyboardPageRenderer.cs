/*
 * Turns hardware-keyboard key releases on the main page into calculator input. OnKeyUp first tries
 * Ctrl shortcuts, which become KeyCommand calls on MainPage. It then maps plain keys, and their
 * Shift variants, to a ButtonCode that is passed to MainPage.OnPhysicalKeyUp. Keys that neither
 * step claims go to the base renderer. The page takes focus whenever its element is set, so that
 * key events reach it.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Timely.Calculator;
using Timely.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MainPage), typeof(Timely.Droid.Renderers.KeyboardPageRenderer))]

namespace Timely.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class KeyboardPageRenderer : PageRenderer
    {
        /// <summary>
        /// Null when the rendered element is not a MainPage. Every call through it uses ?., so in
        /// that case keys are still reported as handled but do nothing.
        /// </summary>
        private MainPage _mainPage
        {
            get {
                return Element as MainPage;
            }
        }

        public KeyboardPageRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // A view only receives key events while it has focus, so the page makes itself
            // focusable, also in touch mode, and asks for focus each time the element changes.
            Focusable = true;
            FocusableInTouchMode = true;
            RequestFocus();
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Short-circuits: a key claimed as a Ctrl command is not also read as a button, and
            // the base handler only sees keys that both helpers reject.
            return HandleKeyCommand(keyCode, e) || HandleKeyCode(keyCode, e) || base.OnKeyUp(keyCode, e);
        }

        private bool HandleKeyCommand([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Any key released with Ctrl held is reported as handled, including keys without a
            // case. So Ctrl+D or Ctrl+5 never reach HandleKeyCode.
            if (e.IsCtrlPressed)
            {
                switch (keyCode)
                {
                    case Keycode.Y:
                        _mainPage?.OnKeyCommand(KeyCommand.Redo);
                        break;
                    case Keycode.Z:
                        _mainPage?.OnKeyCommand(KeyCommand.Undo);
                        break;
                    case Keycode.C:
                        _mainPage?.OnKeyCommand(KeyCommand.Copy);
                        break;
                    case Keycode.V:
                        _mainPage?.OnKeyCommand(KeyCommand.Paste);
                        break;
                }

                return true;
            }

            return false;
        }

        private bool HandleKeyCode([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            var buttonCode = ButtonCode.NoOp;

            // Maps by offset from the 0 key, e.g. Num7 − Num0 = 7, cast to ButtonCode. This relies
            // on the digit codes holding the values 0 to 9. The numpad range below works the same
            // way.
            if (keyCode >= Keycode.Num0 && keyCode <= Keycode.Num9)
                buttonCode = (ButtonCode)(keyCode - Keycode.Num0);

            if (keyCode >= Keycode.Numpad0 && keyCode <= Keycode.Numpad9)
                buttonCode = (ButtonCode)(keyCode - Keycode.Numpad0);

            // With Shift held, some digit keys stand for symbols: 5 gives Percent, 8 Multiply, and
            // 9 and 0 the brackets. 6 and 7 stay digits, as do 1 to 4.
            if (buttonCode != ButtonCode.NoOp && (e.Modifiers & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0)
            {
                switch (buttonCode)
                {
                    case ButtonCode.Six:
                        break;
                    case ButtonCode.Seven:
                        break;
                    case ButtonCode.Five:
                        buttonCode = ButtonCode.Percent;
                        break;
                    case ButtonCode.Eight:
                        buttonCode = ButtonCode.Multiply;
                        break;
                    case ButtonCode.Nine:
                        buttonCode = ButtonCode.LParentheses;
                        break;
                    case ButtonCode.Zero:
                        buttonCode = ButtonCode.RParentheses;
                        break;
                }
            }

            // Digit keys have no case here, so a digit result from above survives this switch. The
            // named keys overwrite buttonCode.
            switch (keyCode)
            {
                case Keycode.NumpadLeftParen:
                    buttonCode = ButtonCode.LParentheses;
                    break;
                case Keycode.NumpadRightParen:
                    buttonCode = ButtonCode.RParentheses;
                    break;
                case Keycode.Period:
                    buttonCode = ButtonCode.DecimalSeparator;
                    break;
                // Semicolon without Shift stays NoOp, so it is left to the base handler.
                case Keycode.Semicolon:
                    if ((e.Modifiers & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0)
                        buttonCode = ButtonCode.TimeSeparator;
                    break;
                // Shift+Equals gives Add and plain Equals gives Execute.
                case Keycode.Equals:
                    buttonCode = (e.Modifiers & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0 ?
                    ButtonCode.Add : ButtonCode.Execute;
                    break;
                case Keycode.Enter:
                case Keycode.NumpadEquals:
                    buttonCode = ButtonCode.Execute;
                    break;
                case Keycode.NumpadAdd:
                    buttonCode = ButtonCode.Add;
                    break;
                case Keycode.Minus:
                case Keycode.NumpadSubtract:
                    buttonCode = ButtonCode.Subtract;
                    break;
                case Keycode.NumpadMultiply:
                    buttonCode = ButtonCode.Multiply;
                    break;
                case Keycode.Slash:
                case Keycode.NumpadDivide:
                    buttonCode = ButtonCode.Divide;
                    break;
                case Keycode.D:
                    buttonCode = ButtonCode.Days;
                    break;
                case Keycode.H:
                    buttonCode = ButtonCode.Hours;
                    break;
                case Keycode.M:
                    buttonCode = ButtonCode.Minutes;
                    break;
                case Keycode.S:
                    buttonCode = ButtonCode.Seconds;
                    break;
                // Plain C clears. Ctrl+C never gets here, because HandleKeyCommand claims it
                // first.
                case Keycode.C:
                    buttonCode = ButtonCode.Clear;
                    break;
                case Keycode.Del:
                    buttonCode = ButtonCode.Backspace;
                    break;
            }

            // NoOp means no mapping was found, so returning false lets OnKeyUp fall back to the
            // base handler.
            if (buttonCode != ButtonCode.NoOp)
            {
                _mainPage?.OnPhysicalKeyUp(buttonCode);
                return true;
            }

            return false;
        }
    }
}
