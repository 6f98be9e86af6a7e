/*
 * Sends errors and named events to App Center Crashes and Analytics. Null errors and blank event
 * names are skipped, and so is anything reported on an emulator or simulator (DeviceType.Virtual).
 */
namespace Timely.Forms.Services
{
    using System;
    using System.Collections.Generic;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using Xamarin.Essentials;

    public class Logger : ILogger
    {
        public void Error(Exception ex, IDictionary<string, string> data = null)
        {
            if (ex != null)
            {
                if (DeviceInfo.DeviceType != DeviceType.Virtual)
                {
                    Crashes.TrackError(ex, data);
                }
            }
        }

        public void Event(string eventName, IDictionary<string, string> properties = null)
        {
            if (!string.IsNullOrWhiteSpace(eventName))
            {
                if (DeviceInfo.DeviceType != DeviceType.Virtual)
                {
                    Analytics.TrackEvent(eventName, properties);
                }
            }
        }
    }
}
