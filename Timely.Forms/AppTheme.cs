/*
 * Themes the user can choose; ThemeManager saves the choice as an int.
 */
namespace Timely.Forms
{
    public enum AppTheme
    {
        Default,
        Circular
    }
}
