using Xamarin.Forms;
using Timely.Forms.Services;
using Xamarin.Forms.Xaml;
using Timely.Forms.Code;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Timely.Forms
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Register app services with platform providers
            DependencyService.Register<ILogger, Logger>();
            DependencyService.Register<IButtonService, ButtonService>();
            DependencyService.Register<IPrefService, PrefService>();

            // Make localisation work for current platform
            var locator = DependencyService.Get<ILocalise>();
            locator.SetLocale(locator.GetCurrentCultureInfo());

            MainPage = new MainPage();

            MainPage.Focus();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android={android-app-secret};" + "ios={ios-app-secret};",
                  typeof(Analytics), typeof(Crashes));
            ThemeManager.LoadTheme();
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
