/*
 * Reports whether the operating system uses a light or dark theme.
 */
namespace Timely.Forms.Services
{
    public interface IEnvironmentService
    {
        SystemTheme GetOperatingSystemTheme();
    }
}
