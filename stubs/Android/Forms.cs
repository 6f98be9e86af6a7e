// Stand-in for Xamarin.Forms' Android backend (Xamarin.Forms.Platform.Android), as far as Timely's
// Android head and its MainActivity call it, for Timely's stand-in device (stubs/Device). It starts
// Forms on a plain platform; renderers draw nothing but what the device reads back.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            global::Android.App.Application.Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            // Always Phone; Forms on Android picks Tablet or Phone from the screen's smallest
            // width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Main-thread work runs inline; the one thread is the main thread.</summary>
        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Unspecified, even when the device's UiMode is NightYes; Forms on Android
            /// reports Dark or Light from the night bits of UiMode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new NoTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => input.GetHashCode().ToString("x8");
            /// <summary>
            /// Returns GetHash's text, not an MD5 digest as Forms' Android services give.
            /// </summary>
            public string GetMD5Hash(string input) => GetHash(input);
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => Console.WriteLine($"open: {uri}");
            public void QuitApplication()
            {
            }

            /// <summary>
            /// Never calls the callback; Forms on Android calls it at each interval until it
            /// returns false.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
            }

            /// <summary>Android's sizes, in scaled pixels.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            /// <summary>Text takes 0.6 of its font size a character, and 1.2 of it in height.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? string.Empty;
                var fontSize = view is IFontElement font ? font.FontSize : 14;
                return new SizeRequest(new Size(text.Length * fontSize * 0.6, fontSize * 1.2));
            }
        }

        private class NoTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using View = global::Android.Views.View;

    public static class ColorExtensions
    {
        /// <summary>
        /// Alpha is dropped; Forms' ToAndroid keeps it.
        /// </summary>
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }

    public class FormsAppCompatActivity : Activity
    {
        private Application _application;

        protected void LoadApplication(Application application)
        {
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                // Prints the alert and answers at once as if cancel were pressed; Android shows a
                // dialog and waits for the user.
                Console.WriteLine($"alert: {alert.Title}: {alert.Message} [{alert.Cancel}]");
                alert.SetResult(false);
            });
        }

        /// <summary>Shows the app's main page on the whole screen, then starts the app.</summary>
        protected override void OnStart()
        {
            base.OnStart();
            var page = _application.MainPage;
            Render(page);
            page.DescendantAdded += (sender, e) => Render(e.Element);
            var metrics = Resources.DisplayMetrics;
            page.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
            page.SendAppearing();
            _application.SendStart();
        }

        /// <summary>Gives the element and all within it to the platform, as their renderers would be made.</summary>
        private void Render(Element element)
        {
            if (element is VisualElement visual)
                Platform.CreateRendererWithContext(visual, this);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Render(child);
        }
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>The element's renderer, or null when none was made for it.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>Gives the element to the platform and makes its registered renderer; null when none is registered.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            element.IsPlatformEnabled = true;
            // There is no fallback here, whereas Forms on Android uses a default renderer when
            // none is registered.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            if (renderer != null)
            {
                Renderers.Add(element, renderer);
                renderer.SetElement(element);
            }
            return renderer;
        }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        View View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }
        public View View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    /// <summary>Holds the native button as its one child and draws it through DrawChild.</summary>
    public class ButtonRenderer : VisualElementRenderer<Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
            AddView(new TextView(context));
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }
    }

    public class CellRenderer : IRegisterable
    {
        public Cell Cell { get; private set; }

        public View GetCell(Cell item, View convertView, ViewGroup parent, Context context)
        {
            Cell = item;
            return GetCellCore(item, convertView, parent, context);
        }

        protected virtual View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context) => new View(context);
    }

    /// <summary>A row of the label and the text field.</summary>
    public class EntryCellRenderer : CellRenderer
    {
        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            var cell = (EntryCell)item;
            var row = new LinearLayout(context);
            row.AddView(new TextView(context) { Text = cell.Label });
            row.AddView(new EditText(context) { Text = cell.Text });
            return row;
        }
    }

    /// <summary>A row of the icon, the texts and the switch; the texts stand in a layout of their own.</summary>
    public class SwitchCellRenderer : CellRenderer
    {
        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            var texts = new LinearLayout(context);
            texts.AddView(new TextView(context) { Text = ((SwitchCell)item).Text });
            var row = new LinearLayout(context);
            row.AddView(new View(context));
            row.AddView(texts);
            return row;
        }
    }
}
