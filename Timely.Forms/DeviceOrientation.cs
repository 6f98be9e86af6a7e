/*
 * Orientation requests raised by ThemeManager; None is sent when portrait lock is off.
 */
namespace Timely.Forms
{
    public enum DeviceOrientation
    {
        None,
        Portrait,
        Landscape
    }
}
