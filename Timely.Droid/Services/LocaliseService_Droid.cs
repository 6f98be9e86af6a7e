/*
 * Sets and reads the app's culture on Android. GetCurrentCultureInfo turns the default Java locale
 * into a .NET culture name and renames a few codes. If .NET rejects the name, it retries with just
 * the language code and finally with plain English. SetLocale applies a culture to the current
 * thread for both formatting and resource lookup. TimeSeparator reads from GetCurrentCultureInfo,
 * so it follows the device locale rather than any culture set through SetLocale.
 */
using System;
using System.Globalization;
using System.Threading;
using Timely.Forms.Code;
using Timely.Forms.Services;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Timely.Droid.Services.LocaliseService_Droid))]

namespace Timely.Droid.Services
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class LocaliseService_Droid : ILocalise
    {
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            string androidLanguage = "en";
            Java.Util.Locale locale = Java.Util.Locale.Default;
            // Java locale strings use underscores, so "pt_BR" becomes "pt-BR". The initial "en" is
            // always overwritten here.
            androidLanguage = AndroidToDotnetLanguage(locale.ToString().Replace("_", "-"));

            System.Globalization.CultureInfo ci = null;

            try
            {
                ci = new System.Globalization.CultureInfo(androidLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    PlatformCulture platCulture = new PlatformCulture(androidLanguage);
                    // Second attempt: the language code taken from the full name, with "gsw"
                    // mapped to "de-CH".
                    ci = new System.Globalization.CultureInfo(ToDotnetFallbackLanguage(platCulture));
                }
                catch (CultureNotFoundException)
                {
                    // Last resort, so the method never returns null.
                    ci = new System.Globalization.CultureInfo("en");
                }
            }
            return ci;
        }

        public char TimeSeparator()
        {
            // Only the first character of the separator is returned.
            return GetCurrentCultureInfo().DateTimeFormat.TimeSeparator[0];
        }

        /// <summary>
        /// Renames certain locale names to the names .NET uses. The Brunei, Malaysia and Singapore
        /// Malay variants collapse to neutral "ms", "in-ID" becomes "id-ID" and "gsw-CH" becomes
        /// "de-CH". Any other name passes through unchanged.
        /// </summary>
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";
                    break;
            }
            return netLanguage;
        }

        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode;

            // Only "gsw" is remapped; any other language code is returned as is.
            if (platCulture.LanguageCode == "gsw")
                netLanguage = "de-CH";
            return netLanguage;
        }
    }
}
