// Stand-in for the device part of Xamarin.Essentials: the served package is a reference build whose
// Preferences, Clipboard and Email throw off a device. These are the members Timely calls, working
// on Timely's stand-in device (stubs/Device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Context AppContext => Android.App.Application.Context;
    }

    /// <summary>Kept as key=value lines in a file in the app's data folder, so they survive a restart.</summary>
    public static class Preferences
    {
        private static string FilePath => Path.Combine(Platform.AppContext.FilesDir.AbsolutePath, "preferences");

        public static int Get(string key, int defaultValue) => int.TryParse(Read(key), out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var value) ? value : defaultValue;

        public static void Set(string key, int value) => Write(key, value.ToString());

        public static void Set(string key, bool value) => Write(key, value.ToString());

        private static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        private static string Read(string key) => Load().TryGetValue(key, out var value) ? value : null;

        private static void Write(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(v => $"{v.Key}={v.Value}"));
        }
    }

    /// <summary>The device's clipboard.</summary>
    public static class Clipboard
    {
        private static string _text;

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(_text);
    }

    /// <summary>The device prints the mail that the user would send.</summary>
    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine($"mail to {string.Join(", ", to)}: {subject}{Environment.NewLine}{body}");
            return Task.CompletedTask;
        }
    }

    /// <summary>The version and build of the app that the device launched.</summary>
    public static class AppInfo
    {
        private static Version Version => Platform.AppContext.GetType().Assembly.GetName().Version;

        public static string VersionString => Version.ToString(3);

        public static string BuildString => Version.Revision.ToString();
    }

    public enum DeviceType
    {
        Physical,
        Virtual
    }

    public enum DevicePlatform
    {
        Android,
        iOS
    }

    /// <summary>A physical Android phone, so crash reports are sent.</summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceType DeviceType => DeviceType.Physical;
    }
}
