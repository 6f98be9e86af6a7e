/*
 * Builds the settings popup over a MainViewModel. The constructor fills the short-format, hours,
 * minutes and seconds pickers, binds the view model, drops cells this platform or layout doesn't
 * use, and sizes the table from its row heights. While the popup is showing it listens to the view
 * model's SettingItemSelected, and choosing any item but Theme closes the popups. The history tap
 * replaces this popup with a HistoryPage that is made once and reused.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Timely.Forms.Code;
using Timely.Forms.Resources;
using Timely.Forms.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Timely.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : PopupPage
    {
        private MainViewModel _vm;
        private HistoryPage _historyPage;
        /// <summary>
        /// Casts BindingContext once and keeps the result; after a non-null result, BindingContext
        /// is never read again.
        /// </summary>
        private MainViewModel ViewModel => _vm ?? (_vm = BindingContext as MainViewModel);
        #region Building & lifecycle
        public SettingsPage(MainViewModel vm)
        {
            InitializeComponent();

            foreach (var val in Enum.GetValues(typeof(Calculator.TimeShortFormatType)).Cast<Calculator.TimeShortFormatType>())
            {
                switch (val)
                {
                    case Calculator.TimeShortFormatType.MmSs:
                        ShortTimeFormatPicker.Items.Add("MM:SS");
                        break;
                    case Calculator.TimeShortFormatType.HhMm:
                        ShortTimeFormatPicker.Items.Add("HH:MM");
                        break;
                }
            }

            // Hours get 00 to 99, and minutes and seconds get 00 to 59; D2 pads, so 7 becomes 07.
            for (int h = 0; h <= 99; h++)
            {
                var hValString = h.ToString("D2");
                HoursPicker.Items.Add(hValString);
                if (h < 60)
                {
                    MinutesPicker.Items.Add(hValString);
                    SecondsPicker.Items.Add(hValString);
                }
            }

            // Bound after the pickers are filled, since Picker coerces SelectedIndex to the items
            // it already holds.
            BindingContext = vm;

            var firstSection = SettingsTable.Root.FirstOrDefault();
            if(Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                firstSection.Remove(PortraitLockCell);
            }

            // Removed on every platform, so the height sum below does not count it.
            firstSection.Remove(DayLengthViewCell);
            SettingsTable.RowHeight = 44;

            //set height for cells
            foreach (var vc in SettingsTable.Root.SelectMany(ts => ts.Select(vc => vc)))
            {
                vc.Height = 44;
            }
            DayLengthViewCell.Height = 77;
            // Every remaining cell is 44 at this point, so five cells give 5 × 44 + 30 = 250.
            var sectionsHeights = SettingsTable.Root.SelectMany(ts => ts.Select(vc => vc.Height > 0 ? vc.Height : 44));
            SettingsTable.HeightRequest = sectionsHeights.Sum() + 30;
        }
        #endregion
        protected override void OnAppearing()
        {
            base.OnAppearing();

            ClockLabel.Text = DateTime.Now.ToHourEmoji();

            // Unsubscribed in OnDisappearing, so showing the popup again doesn't attach the
            // handler twice.
            ViewModel.SettingItemSelected += SettingItemSelected;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.SettingItemSelected -= SettingItemSelected;
        }
        #region Events
        private async void HistoryTapped(object sender, EventArgs e)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await Navigation.PopAllPopupAsync();
            // Pushes only when popping left no popup open, this one included.
            if(PopupNavigation.Instance.PopupStack.Count == 0)
                await Navigation.PushPopupAsync(_historyPage ?? (_historyPage = new HistoryPage(ViewModel)));
        }
        private async void SettingItemSelected(object sender, SettingItem e)
        {
            if (e == SettingItem.Theme) return;

            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await Navigation.PopAllPopupAsync();
        }
        private async void VersionTapped(object sender, EventArgs e)
        {
            string versionText = $"{AppInfo.VersionString} ({AppInfo.BuildString})";
            await DisplayAlert(AppResources.Version, versionText, AppResources.Ok);
        }
        #endregion
    }
}
