/*
 * Starts the Xamarin.Forms app on Android and lets shared code lock the screen orientation through
 * ThemeManager.ForceOrientation. Forms must be initialised before App is created and loaded.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Timely.Forms;
using Timely.Forms.Code;
using Xamarin.Forms.Platform.Android;

namespace Timely.Droid
{
    [Activity(MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Portrait and Landscape map to the matching Android orientation. Any other value
            // gives Unspecified, which hands the choice back to the system.
            ThemeManager.ForceOrientation += (sender, orientation) => RequestedOrientation =
                orientation == DeviceOrientation.Portrait ? ScreenOrientation.Portrait
                : orientation == DeviceOrientation.Landscape ? ScreenOrientation.Landscape
                : ScreenOrientation.Unspecified;

            LoadApplication(new App());
        }
    }
}
