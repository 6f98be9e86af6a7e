using Rg.Plugins.Popup.Pages;

namespace Timely.Forms
{
    public partial class SettingsPage : PopupPage
    {
    }
}
