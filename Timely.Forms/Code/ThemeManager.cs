/*
 * Applies and persists the app theme through the application's merged resource dictionaries.
 * LoadTheme first raises ForceOrientation from the portrait-lock preference, then reapplies the
 * stored theme. ChangeTheme rebuilds the merged list from the shared Fonts dictionary, the chosen
 * app theme and the operating system's light or dark theme. Each theme dictionary is created once,
 * cached in the static dictionaries and reused.
 */
using System;
using System.Collections.Generic;
using Timely.Forms.Resources;
using Timely.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Timely.Forms.Code
{
    public static class ThemeManager
    {
        private static readonly ResourceDictionary Fonts = new Fonts();
        private static readonly IDictionary<SystemTheme, ResourceDictionary> SystemResources = new Dictionary<SystemTheme, ResourceDictionary>();
        private static readonly IDictionary<AppTheme, ResourceDictionary> Resources = new Dictionary<AppTheme, ResourceDictionary>();

        private static EventHandler<AppTheme> ThemeChanged;

        public static event EventHandler<DeviceOrientation> ForceOrientation;

        public static AppTheme Current => (AppTheme)Preferences.Get("AppTheme", (int)AppTheme.Default);

        public static void LoadTheme()
        {
            LoadOrientation();
            ChangeTheme(Current);
        }

        public static void ChangeTheme(AppTheme theme)
        {
            // If the application has no merged dictionary list, nothing is applied or saved.
            var rd = Application.Current.Resources.MergedDictionaries;
            if (rd != null)
            {
                rd.Clear();
                var envService = DependencyService.Resolve<IEnvironmentService>();

                rd.Add(Fonts);
                rd.Add(GetDictionary(theme));
                rd.Add(GetDictionary(envService.GetOperatingSystemTheme()));

                // Must run before Preferences.Set, because Current reads the stored value; after
                // saving, the two would always be equal.
                if (theme != Current)
                    ThemeChanged?.Invoke(Application.Current, theme);

                Preferences.Set("AppTheme", (int)theme);
            }
        }

        public static void SetOrientation(DeviceOrientation orientation) => ForceOrientation?.Invoke(Application.Current, orientation);

        /// <summary>
        /// Builds each dictionary on first request; later calls return the same instance.
        /// </summary>
        private static ResourceDictionary GetDictionary(SystemTheme theme)
        {
            if (!SystemResources.ContainsKey(theme))
            {
                if (theme == SystemTheme.Dark)
                    SystemResources.Add(SystemTheme.Dark, new DarkTheme());
                else
                    SystemResources.Add(SystemTheme.Light, new LightTheme());
            }

            return SystemResources[theme];
        }

        private static ResourceDictionary GetDictionary(AppTheme theme)
        {
            if (!Resources.ContainsKey(theme))
            {
                if (theme == AppTheme.Circular)
                    Resources.Add(AppTheme.Circular, new CircularTheme());
                else
                    Resources.Add(AppTheme.Default, new DefaultTheme());
            }

            return Resources[theme];
        }

        /// <summary>
        /// Portrait lock on requests Portrait; off requests None.
        /// </summary>
        private static void LoadOrientation() => SetOrientation(DependencyService.Get<IPrefService>().PortraitLock ? DeviceOrientation.Portrait : DeviceOrientation.None);
    }
}
