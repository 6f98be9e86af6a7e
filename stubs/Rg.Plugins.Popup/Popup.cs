// Stand-in for the Rg.Plugins.Popup package, which no registry here serves: the members that
// Timely calls, for Timely's stand-in device (stubs/Device), which shows the top popup over the page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Settings of the popup's scale animation; the device shows popups without animating.</summary>
    public class ScaleAnimation
    {
        public int DurationIn { get; set; }
        public int DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown over the app's main page.</summary>
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }

        /// <summary>True closes the popup when its background is tapped.</summary>
        protected virtual bool OnBackgroundClicked() => true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>The open popups, the top one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack => _popupStack;

        internal void Push(PopupPage page)
        {
            _popupStack.Add(page);
            page.IsPlatformEnabled = true;
            page.Parent = Application.Current.MainPage;
            page.SendAppearing();
        }

        internal void PopAll()
        {
            var pages = _popupStack.ToArray();
            _popupStack.Clear();
            foreach (var page in pages)
                page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            PopupNavigation.Instance.Push(page);
            return Task.CompletedTask;
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            PopupNavigation.Instance.PopAll();
            return Task.CompletedTask;
        }
    }
}
