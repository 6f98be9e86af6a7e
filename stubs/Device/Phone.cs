// Timely's stand-in Android phone, a console program: it starts the Android head's launcher activity
// on the stand-in platform (stubs/Android), takes one command a line on standard input and prints the
// screen as text after each. It does the host's part and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Page = Xamarin.Forms.Page;
using View = Xamarin.Forms.View;

namespace Timely.Device
{
    public class Phone
    {
        private const MetaKeyStates Shift = MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn;
        private const MetaKeyStates Ctrl = MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn;

        /// <summary>The keys of a US keyboard: each character and the key press that types it.</summary>
        private static readonly Dictionary<char, (Keycode, MetaKeyStates)> Keys = new Dictionary<char, (Keycode, MetaKeyStates)>
        {
            { '+', (Keycode.Equals, Shift) },
            { '-', (Keycode.Minus, 0) },
            { '*', (Keycode.Num8, Shift) },
            { '/', (Keycode.Slash, 0) },
            { '%', (Keycode.Num5, Shift) },
            { '(', (Keycode.Num9, Shift) },
            { ')', (Keycode.Num0, Shift) },
            { '.', (Keycode.Period, 0) },
            { ':', (Keycode.Semicolon, Shift) },
            { '=', (Keycode.Equals, 0) },
            { 'd', (Keycode.D, 0) },
            { 'h', (Keycode.H, 0) },
            { 'm', (Keycode.M, 0) },
            { 's', (Keycode.S, 0) },
            { 'c', (Keycode.C, 0) },
        };

        private readonly Activity _activity;
        private ScreenOrientation _orientation = ScreenOrientation.Unspecified;

        private Phone(Activity activity)
        {
            _activity = activity;
        }

        /// <summary>True once the back button has closed the app.</summary>
        public bool Closed { get; private set; }

        private static Page MainPage => Application.Current.MainPage;

        private static Page Popup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        public static void Main(string[] args)
        {
            var phone = Start(args);
            Console.Write(phone.Screen());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                Console.Write(phone.Send(line));
        }

        /// <summary>Starts the launcher activity as Android does. Options: --night, --data DIR.</summary>
        public static Phone Start(params string[] args)
        {
            var dataIndex = Array.IndexOf(args, "--data");
            var data = dataIndex >= 0 ? args[dataIndex + 1] : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".timely-device");
            Resources.System.Configuration.UiMode = args.Contains("--night") ? UiMode.NightYes : UiMode.NightNo;
            Resources.System.DisplayMetrics.WidthPixels = 720;
            Resources.System.DisplayMetrics.HeightPixels = 1280;

            // A new process has no popups open.
            NavigationExtensions.PopAllPopupAsync(null);

            // Finds the launcher by reflection on MainLauncher; Android finds it through the
            // launcher intent filter in the app's manifest, which that attribute writes.
            var launcher = Assembly.Load("Timely.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            activity.FilesDir = new Java.IO.File(data);
            activity.PerformCreate(null);
            activity.PerformStart();

            var phone = new Phone(activity);
            phone.FollowOrientation();
            return phone;
        }

        /// <summary>Runs one command and returns the screen after it.</summary>
        public string Send(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line.Trim() : line.Substring(0, space);
            var argument = space < 0 ? string.Empty : line.Substring(space + 1);
            switch (command)
            {
                case "keys":
                    TypeKeys(argument);
                    break;
                case "tap":
                    Tap(argument, 1);
                    break;
                case "doubletap":
                    Tap(argument, 2);
                    break;
                case "switch":
                    var switchCell = Visible().OfType<SwitchCell>().FirstOrDefault(c => c.Text == argument);
                    if (switchCell != null)
                        switchCell.On = !switchCell.On;
                    else
                        Console.WriteLine($"no switch {argument}");
                    break;
                case "pick":
                    var picker = Visible().OfType<Picker>().FirstOrDefault(p => argument.StartsWith(p.Title + " "));
                    if (picker != null)
                        picker.SelectedIndex = picker.Items.IndexOf(argument.Substring(picker.Title.Length + 1));
                    else
                        Console.WriteLine($"no picker for {argument}");
                    break;
                case "enter":
                    var entryCell = Visible().OfType<EntryCell>().FirstOrDefault(c => argument.StartsWith(c.Label + " "));
                    if (entryCell != null)
                        entryCell.Text = argument.Substring(entryCell.Label.Length + 1);
                    else
                        Console.WriteLine($"no entry for {argument}");
                    break;
                case "rotate":
                    if (_activity.RequestedOrientation == ScreenOrientation.Unspecified)
                        Turn(!IsLandscape);
                    break;
                case "back":
                    if (Popup != null)
                    {
                        if (!Popup.SendBackButtonPressed())
                            NavigationExtensions.PopAllPopupAsync(null);
                    }
                    else if (!MainPage.SendBackButtonPressed())
                    {
                        Console.WriteLine("app closed");
                        Closed = true;
                    }
                    break;
                default:
                    Console.WriteLine($"unknown command {command}");
                    break;
            }

            FollowOrientation();
            return Screen();
        }

        private bool IsLandscape => Resources.System.DisplayMetrics.WidthPixels > Resources.System.DisplayMetrics.HeightPixels;

        private void Turn(bool landscape)
        {
            var metrics = Resources.System.DisplayMetrics;
            if (landscape != IsLandscape)
                (metrics.WidthPixels, metrics.HeightPixels) = (metrics.HeightPixels, metrics.WidthPixels);
            MainPage.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
        }

        /// <summary>Turns the screen when the app asks for an orientation.</summary>
        private void FollowOrientation()
        {
            if (_activity.RequestedOrientation == _orientation)
                return;
            _orientation = _activity.RequestedOrientation;
            Console.WriteLine($"orientation: {_orientation}");
            if (_orientation != ScreenOrientation.Unspecified)
                Turn(_orientation == ScreenOrientation.Landscape);
        }

        /// <summary>Each character is a key press; ^C is Ctrl+C, and &lt;enter&gt; and &lt;del&gt; are Enter and Delete.</summary>
        private void TypeKeys(string text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                (Keycode, MetaKeyStates) key;
                if (text[i] == '^' && i + 1 < text.Length)
                    key = (Keycode.C + (char.ToUpperInvariant(text[++i]) - 'C'), Ctrl);
                else if (string.Compare(text, i, "<enter>", 0, 7) == 0)
                    (key, i) = ((Keycode.Enter, 0), i + 6);
                else if (string.Compare(text, i, "<del>", 0, 5) == 0)
                    (key, i) = ((Keycode.Del, 0), i + 4);
                else if (char.IsDigit(text[i]))
                    key = (Keycode.Num0 + (text[i] - '0'), 0);
                else if (!Keys.TryGetValue(text[i], out key))
                {
                    Console.WriteLine($"no key for {text[i]}");
                    continue;
                }

                // Sends only the key-up to the focused view; Android delivers a key-down before
                // each key-up and dispatches it through the activity.
                _activity.CurrentFocus?.OnKeyUp(key.Item1, new KeyEvent(key.Item2));
            }
        }

        private void Tap(string text, int taps)
        {
            var elements = Visible().ToList();
            var button = elements.OfType<Button>().FirstOrDefault(b => b.Text == text);
            var cell = elements.OfType<TextCell>().FirstOrDefault(c => c.Text == text);
            var label = elements.OfType<Label>().FirstOrDefault(l => TextOf(l) == text);
            if (button != null)
            {
                // Raises Clicked on the Forms button directly, without the touch on its native
                // view that Android would deliver.
                for (var i = 0; i < taps; i++)
                    button.SendClicked();
            }
            else if (cell != null)
            {
                ((ITableViewController)cell.Parent).Model.RowSelected(cell);
            }
            else
            {
                // The tap goes to the label or the nearest layout around it that wants that many taps.
                for (Element e = label; e != null; e = e.Parent)
                {
                    var gesture = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => g.NumberOfTapsRequired == taps);
                    if (gesture != null)
                    {
                        gesture.SendTapped((View)e);
                        return;
                    }
                }
                Console.WriteLine($"nothing to tap shows {text}");
            }
        }

        /// <summary>What the user sees: the top popup covers the page.</summary>
        private IEnumerable<Element> Visible() => Walk((Element)Popup ?? MainPage);

        private static IEnumerable<Element> Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            IEnumerable<Element> children;
            switch (element)
            {
                case ListView list:
                    children = list.TemplatedItems;
                    break;
                case TableView table:
                    children = table.Root.SelectMany(section => section);
                    break;
                case ViewCell viewCell:
                    children = new[] { viewCell.View };
                    break;
                default:
                    children = ((IElementController)element).LogicalChildren;
                    break;
            }
            foreach (var child in children.ToList())
            {
                foreach (var e in Walk(child))
                    yield return e;
            }
        }

        private static string TextOf(Label label) => label.Text ?? label.FormattedText?.ToString();

        /// <summary>The page, then the top popup: labels with their font size, keys, cells, pickers and list rows.</summary>
        public string Screen()
        {
            var screen = new StringWriter();
            screen.WriteLine($"== {MainPage.GetType().Name} {(IsLandscape ? "landscape" : "portrait")}");
            Print(MainPage, screen);
            if (Popup != null)
            {
                screen.WriteLine($"== {Popup.GetType().Name}");
                Print(Popup, screen);
            }
            return screen.ToString();
        }

        private void Print(Element root, TextWriter screen)
        {
            foreach (var element in Walk(root))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(TextOf(label)):
                        screen.WriteLine($"{TextOf(label)} ({label.FontSize:0})");
                        break;
                    case Layout<View> layout when layout.Children.Any(c => c is Button && c.IsVisible):
                        screen.WriteLine(string.Join(" ", layout.Children.OfType<Button>().Where(b => b.IsVisible).Select(Key)));
                        break;
                    case TextCell cell:
                        screen.WriteLine($"{cell.Text} {cell.TextColor.ToAndroid()}");
                        break;
                    case SwitchCell cell:
                        screen.WriteLine($"{cell.Text}: {(cell.On ? "on" : "off")} {TextColor(cell)}");
                        break;
                    case EntryCell cell:
                        screen.WriteLine($"{cell.Label}: {cell.Text} {TextColor(cell)}");
                        break;
                    case Picker picker:
                        screen.WriteLine($"{picker.Title}: {picker.SelectedItem}");
                        break;
                    case ListView list:
                        screen.WriteLine($"list of {list.TemplatedItems.Count}:");
                        break;
                }
            }
        }

        /// <summary>(7) where the key's renderer clips a circle, [7] otherwise.</summary>
        private string Key(Button button)
        {
            var renderer = Platform.GetRenderer(button) ?? Platform.CreateRendererWithContext(button, _activity);
            var canvas = new Canvas();
            renderer?.View.Draw(canvas);
            return canvas.Clips.Any(c => c.HasCircle) ? $"({button.Text})" : $"[{button.Text}]";
        }

        /// <summary>The colour of the cell's text as its renderer draws it.</summary>
        private string TextColor(Cell cell)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell);
            var view = renderer?.GetCell(cell, null, null, _activity) as ViewGroup;
            var texts = new List<TextView>();
            void Collect(Android.Views.View v)
            {
                if (v is TextView t)
                    texts.Add(t);
                for (var i = 0; v is ViewGroup g && i < g.ChildCount; i++)
                    Collect(g.GetChildAt(i));
            }
            if (view != null)
                Collect(view);
            return (cell is EntryCell ? texts.OfType<EditText>().FirstOrDefault() : texts.FirstOrDefault())?.TextColor.ToString() ?? string.Empty;
        }
    }
}
