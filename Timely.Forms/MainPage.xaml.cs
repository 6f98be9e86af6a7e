/*
 * Drives the main page at run time. Key events from the platform renderer are forwarded to view
 * model commands. OnSizeAllocated switches between the portrait layout and a landscape one with a
 * visible history column, and on iOS stretches the last key row over the bottom safe-area inset.
 * Whenever the size or ExpressionText changes, RefreshDisplayText measures the text through
 * IFeatureService to pick the largest font that fits. View model handlers are attached in
 * OnAppearing and removed in OnDisappearing, and a tap on the display opens a single reused
 * SettingsPage popup.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Timely.Calculator;
using Timely.Forms.Services;
using Timely.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using Timely.Forms.Code;
using MvvmHelpers.Commands;
using Xamarin.Forms.Xaml;

namespace Timely.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private readonly IFeatureService _featureService;
        private SettingsPage _settingsPage;

        public MainPage()
        {
            // Builds the controls and the view model first, because every handler below reads
            // those fields.
            InitializeComponent();
            // Resolved once; RefreshDisplayText needs it for every text measurement.
            _featureService = DependencyService.Get<IFeatureService>();
        }

        private MainViewModel ViewModel => Vm;

        /// <summary>
        /// Last allocated size, 0 until the first allocation. Used to skip repeated allocations and
        /// as the room available for the display text.
        /// </summary>
        private double _width;
        private double _height;

        public void OnPhysicalKeyUp(ButtonCode buttonCode)
        {
            // Lets the command refuse input in its current state. A null view model or command
            // ignores the key.
            if (ViewModel?.ButtonTappedCommand?.CanExecute(buttonCode) == true)
                ViewModel.ButtonTappedCommand.Execute(buttonCode);
        }

        public void OnKeyCommand(KeyCommand command)
        {
            // CanExecute is asked with the KeyCommand, but the matching SettingItem is executed.
            // Only Cut, Copy and Paste have cases, so Undo and Redo from the renderer do nothing
            // here. The returned tasks are not awaited.
            if (ViewModel?.SettingItemTappedCommand?.CanExecute(command) == true)
            {
                switch (command)
                {
                    case KeyCommand.Cut:
                        ViewModel.SettingItemTappedCommand.ExecuteAsync(SettingItem.Cut);
                        break;
                    case KeyCommand.Copy:
                        ViewModel.SettingItemTappedCommand.ExecuteAsync(SettingItem.Copy);
                        break;
                    case KeyCommand.Paste:
                        ViewModel.SettingItemTappedCommand.ExecuteAsync(SettingItem.Paste);
                        break;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            UpdateSafeArea();

            // Paired with the removals in OnDisappearing, so reappearing does not attach the same
            // handler twice.
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            ViewModel.DisplayHistory.CollectionChanged += DisplayHistoryOnCollectionChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            ViewModel.DisplayHistory.CollectionChanged -= DisplayHistoryOnCollectionChanged;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Layout can allocate the same size repeatedly, so the work only runs when the size
            // actually changes.
            if (width != _width || height != _height)
            {
                _width = width;
                _height = height;
                UpdateSafeArea();
                
                // Wider than tall counts as landscape. The history column then gets 4 stars
                // against the keypad's 6, i.e. 40% of the width, and is scrolled to its last entry
                // without animation.
                if (width > height) 
                {
                    HistoryColumn.Width = new GridLength(4, GridUnitType.Star);
                    HistoryList.IsVisible = true;
                    ScrollHistoryToEnd(false);
                }
                else
                {
                    HistoryList.IsVisible = false;
                    HistoryColumn.Width = new GridLength(0, GridUnitType.Star);
                }

                // Sets a starting size from the full height before RefreshDisplayText fits the
                // text.
                ExpressionDisplay.FontSize = GetExpressionDisplayFontSize(height);
                RefreshDisplayText();
            }
        }

        private void UpdateSafeArea()
        {
            // Only iOS reports safe-area insets here. Before the grid is laid out its height is
            // below 1, so row heights could not be derived.
            if (Device.RuntimePlatform != Device.iOS || MainLayoutGrid.Height < 1)
                return;

            var newSafeArea = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            Padding = new Thickness(newSafeArea.Left, newSafeArea.Top, newSafeArea.Right, 0);

            var rowNum = MainLayoutGrid.RowDefinitions.Count;
            // Example: a 700-point grid with 7 rows gives rowHeight 100. A 34-point bottom inset
            // then makes the last row 1.34 stars, so the key row absorbs the inset instead of
            // every row shrinking.
            var rowHeight = MainLayoutGrid.Height / rowNum;
            var lastRow = 1 + newSafeArea.Bottom / rowHeight;
            MainLayoutGrid.RowDefinitions.Last().Height = new GridLength(lastRow, GridUnitType.Star);

            // Selects the key-row grid in the last row and pads the bottom of each of its Button
            // children by the inset, keeping their text above it.
            foreach (var button in MainLayoutGrid.Children.Where(v => Grid.GetRow(v) == rowNum - 1)
                .SelectMany(v => v is Grid grid ? grid.Children.OfType<Button>() : Enumerable.Empty<Button>()).ToList())
            {
                button.Padding = new Thickness(0, 0, 0, newSafeArea.Bottom);
            }
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainViewModel.ExpressionText))
                RefreshDisplayText();
        }

        private void RefreshDisplayText()
        {
            double cmpWidth() => _width - 30;
            double cmpHeight() => _height - 10;

            // Null or empty text skips the update and leaves the previous text and size on screen.
            if (!string.IsNullOrEmpty(ViewModel?.ExpressionText))
            {
                const double addition = 1;
                var fontFamily = ExpressionDisplay.FontFamily;
                // Example: _height 710 gives a maximum of (710 − 10) / 7 × 0.8 = 80.
                var maxFontSize = GetExpressionDisplayFontSize(cmpHeight());
                var minFontSize = 38d;
                var fontSize = minFontSize;

                var textWidth = _featureService.CalculateTextWidth(ViewModel.ExpressionText, fontFamily, fontSize);
                var textScreenWidth = cmpWidth();

                // Grows from 38 one point at a time. It stops at the maximum or at the last size
                // whose measured width still fits.
                while (textWidth < textScreenWidth && fontSize < maxFontSize)
                {
                    var nextTextWidth = _featureService.CalculateTextWidth(ViewModel.ExpressionText, fontFamily,
                        fontSize + addition);

                    if (nextTextWidth >= textScreenWidth)
                        break;
                    
                    fontSize += addition;
                    textWidth = nextTextWidth;

                    // On Android the available room shrinks by the measured width of
                    // Tardis.ZeroString at the current size.
                    if (Device.RuntimePlatform == Device.Android)
                        textScreenWidth = cmpWidth() - _featureService.CalculateTextWidth(Tardis.ZeroString, fontFamily, fontSize);
                }

                // The text may overflow even at 38, in which case the loop never runs. The font is
                // then set halfway up the range, e.g. 38 + (80 − 38) / 2 = 59, and the horizontal
                // scroll view holds the overflow.
                var textDoesNotFit = textWidth > cmpWidth();
                ExpressionDisplay.FontSize = textDoesNotFit ? fontSize + (maxFontSize - minFontSize) / 2d : fontSize;
                ExpressionDisplay.Text = ViewModel.ExpressionText;
            }
        }

        private void DisplayHistoryOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ScrollHistoryToEnd(true);
        }

        private void ScrollHistoryToEnd(bool animated)
        {
            // Skipped while the list is hidden or the history is empty.
            if (HistoryList.IsVisible && ViewModel.DisplayHistory.Any())
                HistoryList.ScrollTo(ViewModel.DisplayHistory.LastOrDefault(), ScrollToPosition.End, animated);
        }

        /// <summary>
        /// Seven rows share the height and the display text takes 80% of one row: a height of 700
        /// gives 80.
        /// </summary>
        private double GetExpressionDisplayFontSize(double height)
        {
            return height / 7 * 0.8;
        }

        private void DisplayTapped(object sender, EventArgs e)
        {
            // Opens only when no popup is showing, so repeated taps don't stack pages. The page is
            // built with the view model on the first tap and reused after that.
            if (PopupNavigation.Instance.PopupStack.Count == 0)
                Navigation.PushPopupAsync(_settingsPage ?? (_settingsPage = new SettingsPage(ViewModel)));
        }

        private void DisplayGridSizeChanged(object sender, EventArgs e)
        {
            // Scrolls to the right edge, so the end of the expression stays visible when it grows
            // wider than the screen.
            DisplayScrollView.ScrollToAsync(DisplayGrid.Width, 0, false);
        }
    }
}
