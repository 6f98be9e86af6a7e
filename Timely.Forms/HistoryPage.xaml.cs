/*
 * Popup page bound to the MainViewModel it receives; it refreshes a clock label from the current
 * time whenever shown, and its close handler dismisses every open popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Timely.Forms.Code;
using Timely.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Timely.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : PopupPage
    {
        public HistoryPage(MainViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set on each appearance rather than in the constructor, so the label follows the time
            // the popup is shown.
            ClockLabel.Text = DateTime.Now.ToHourEmoji();
        }

        private async void CloseClicked(object sender, EventArgs e)
        {
            // Pops only when the popup stack is non-empty; PopAllPopupAsync closes every stacked
            // popup, not just this one.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Navigation.PopAllPopupAsync(true);
            }
        }
    }
}
