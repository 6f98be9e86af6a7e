/*
 * Identifies the settings and actions, from clipboard commands to theme and feedback.
 */
namespace Timely.Forms
{
    public enum SettingItem
    {
        Cut,
        Copy,
        Paste,
        History,
        PortraitLock,
        Theme,
        RateApp,
        SendFeedback
    }
}
