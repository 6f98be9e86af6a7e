// Stand-in for the Microsoft.AppCenter packages, which no registry here serves: Timely's stand-in
// device prints what would be sent to App Center.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Start ignores the app secret and only prints the service names, while App Center starts
        /// the given services with that secret.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine($"app center: started {string.Join(", ", services.Select(s => s.Name))}");
        }

        internal static string Describe(IDictionary<string, string> data) =>
            data == null ? string.Empty : " " + string.Join(", ", data.Select(d => $"{d.Key}={d.Value}"));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"analytics: {name}{AppCenter.Describe(properties)}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"crash report: {exception.GetType().FullName}: {exception.Message}{AppCenter.Describe(properties)}");
        }
    }
}
