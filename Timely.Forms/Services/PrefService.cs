/*
 * Reads and writes user settings through Xamarin.Essentials Preferences, and each getter returns a
 * fixed default when nothing is stored. Most keys come from PrefKey, which appends "Key" to the
 * calling property's name. PortraitLock instead stores 0 or 1 under "DeviceOrientation".
 */
namespace Timely.Forms.Services
{
    using System.Runtime.CompilerServices;
    using Timely.Calculator;
    using Xamarin.Essentials;

    public class PrefService : IPrefService
    {
        public bool PortraitLock
        {
            get => Preferences.Get("DeviceOrientation", 0) == 1;
            set => Preferences.Set("DeviceOrientation", value ? 1 : 0);
        }

        public TimeShortFormatType TimeShortFormat
        {
            // The enum is stored as its integer, and the stored integer is cast straight back to
            // the enum.
            get => (TimeShortFormatType)Preferences.Get(PrefKey(), 0);
            set => Preferences.Set(PrefKey(), (int)value);
        }

        public int Decimals
        {
            get => Preferences.Get(PrefKey(), 6);
            set
            {
                // Values outside 1 to 10 are ignored without error, which leaves the stored value,
                // or the default 6, in place.
                if (value >= 1 && value <= 10)
                {
                    Preferences.Set(PrefKey(), value);
                }
            }
        }

        public bool DigitGrouping
        {
            get => Preferences.Get(PrefKey(), false);
            set => Preferences.Set(PrefKey(), value);
        }

        public int DayLengthHours
        {
            // The default day length is 24 hours, 0 minutes and 0 seconds.
            get => Preferences.Get(PrefKey(), 24);
            set => Preferences.Set(PrefKey(), value);
        }

        public int DayLengthMinutes
        {
            get => Preferences.Get(PrefKey(), 0);
            set => Preferences.Set(PrefKey(), value);
        }

        public int DayLengthSeconds
        {
            get => Preferences.Get(PrefKey(), 0);
            set => Preferences.Set(PrefKey(), value);
        }

        /// <summary>
        /// CallerMemberName supplies the property name, so Decimals reads and writes "DecimalsKey".
        /// Renaming a property changes its key, and the value stored under the old key is no longer
        /// read.
        /// </summary>
        private string PrefKey([CallerMemberName]string caller = "")
        {
            return caller + "Key";
        }
    }
}
