/*
 * Tells shared Forms code whether the device has a native dark mode and whether the operating
 * system is currently in light or dark theme, based on the Android night-mode configuration bits.
 */
using Android.OS;
using Timely.Forms;
using Timely.Forms.Services;
using Xamarin.Essentials;
using Android.Content.Res;

[assembly: Xamarin.Forms.Dependency(typeof(Timely.Droid.Services.EnvironmentService_Droid))]

namespace Timely.Droid.Services
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class EnvironmentService_Droid : IEnvironmentService
    {
        /// <summary>
        /// True from Android 10 (Q) onward.
        /// </summary>
        public bool NativeDarkMode => Build.VERSION.SdkInt >= BuildVersionCodes.Q;

        public SystemTheme GetOperatingSystemTheme()
        {
            // Masking keeps only the night-mode bits and drops the other parts of UiMode, such as
            // the device type.
            switch (Platform.AppContext.Resources.Configuration.UiMode & UiMode.NightMask)
            {
                case UiMode.NightNo: // Night mode is not active, we're using the light theme
                    return SystemTheme.Light;
                case UiMode.NightYes: // Night mode is active, we're using dark theme
                    return SystemTheme.Dark;
            }

            // Any other night value, such as an undefined one, throws rather than being mapped to
            // a theme.
            throw new System.NotSupportedException($"UiMode {Platform.AppContext.Resources.Configuration.UiMode & UiMode.NightMask} not supported");
        }
    }
}
