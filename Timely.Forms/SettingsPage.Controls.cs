/*
 * Holds the settings popup's controls, which SettingsPage.Layout creates in InitializeComponent,
 * so that other parts of the class can reach them afterwards.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Timely.Forms
{
    public partial class SettingsPage : PopupPage
    {
        private ColorSwitchCell PortraitLockCell;
        private Picker ShortTimeFormatPicker;
        private Picker HoursPicker;
        private Picker MinutesPicker;
        private Picker SecondsPicker;
        private ViewCell DayLengthViewCell;
        private TableView SettingsTable;
        private Label ClockLabel;
    }
}
