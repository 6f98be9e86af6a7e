using Android.Content;
using Android.Runtime;
using Android.Views;
using Timely.Calculator;
using Timely.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Timely.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class KeyboardPageRenderer : PageRenderer
    {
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

            Focusable = true;
            FocusableInTouchMode = true;
            RequestFocus();
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return HandleKeyCommand(keyCode, e) || HandleKeyCode(keyCode, e) || base.OnKeyUp(keyCode, e);
        }

        private bool HandleKeyCommand([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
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
            var buttonCode = (ButtonCode)int.MinValue;

            if (keyCode >= Keycode.Num0 && keyCode <= Keycode.Num9)
                buttonCode = (ButtonCode)(keyCode - Keycode.Num0);

            if (keyCode >= Keycode.Numpad0 && keyCode <= Keycode.Numpad9)
                buttonCode = (ButtonCode)(keyCode - Keycode.Numpad0);

            if (buttonCode != (ButtonCode)int.MinValue && (e.Modifiers & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0)
            {
                switch (buttonCode)
                {
                    case ButtonCode.NUM_6:
                        break;
                    case ButtonCode.NUM_7:
                        break;
                    case ButtonCode.NUM_5:
                        buttonCode = ButtonCode.PERCENT;
                        break;
                    case ButtonCode.NUM_8:
                        buttonCode = ButtonCode.TIMES;
                        break;
                    case ButtonCode.NUM_9:
                        buttonCode = ButtonCode.LEFT_PAREN;
                        break;
                    case ButtonCode.NUM_0:
                        buttonCode = ButtonCode.RIGHT_PAREN;
                        break;
                }
            }

            switch (keyCode)
            {
                case Keycode.NumpadLeftParen:
                    buttonCode = ButtonCode.LEFT_PAREN;
                    break;
                case Keycode.NumpadRightParen:
                    buttonCode = ButtonCode.RIGHT_PAREN;
                    break;
                case Keycode.Period:
                    buttonCode = ButtonCode.DEC;
                    break;
                case Keycode.Semicolon:
                    if ((e.Modifiers & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0)
                        buttonCode = ButtonCode.COLON;
                    break;
                case Keycode.Equals:
                    buttonCode = (e.Modifiers & (MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn)) != 0 ?
                    ButtonCode.PLUS : ButtonCode.EQUALS;
                    break;
                case Keycode.Enter:
                case Keycode.NumpadEquals:
                    buttonCode = ButtonCode.EQUALS;
                    break;
                case Keycode.NumpadAdd:
                    buttonCode = ButtonCode.PLUS;
                    break;
                case Keycode.Minus:
                case Keycode.NumpadSubtract:
                    buttonCode = ButtonCode.MINUS;
                    break;
                case Keycode.NumpadMultiply:
                    buttonCode = ButtonCode.TIMES;
                    break;
                case Keycode.Slash:
                case Keycode.NumpadDivide:
                    buttonCode = ButtonCode.DIV;
                    break;
                case Keycode.D:
                    buttonCode = ButtonCode.DAY;
                    break;
                case Keycode.H:
                    buttonCode = ButtonCode.HOUR;
                    break;
                case Keycode.M:
                    buttonCode = ButtonCode.MINUTE;
                    break;
                case Keycode.S:
                    buttonCode = ButtonCode.SECOND;
                    break;
                case Keycode.C:
                    buttonCode = ButtonCode.CLEAR;
                    break;
                case Keycode.Del:
                    buttonCode = ButtonCode.DELETE;
                    break;
            }

            if (buttonCode != (ButtonCode)int.MinValue)
            {
                _mainPage?.OnPhysicalKeyUp(buttonCode);
                return true;
            }

            return false;
        }
    }
}
