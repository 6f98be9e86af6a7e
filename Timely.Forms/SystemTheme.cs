/*
 * Operating system light or dark mode; ThemeManager maps each to its own resource dictionary.
 */
namespace Timely.Forms
{
    public enum SystemTheme
    {
        Light,
        Dark
    }
}
