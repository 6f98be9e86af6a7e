// Stand-in for the Java classes that Timely's Android head and the Xamarin.Essentials stand-in call,
// for Timely's stand-in device (stubs/Device).
using System.Globalization;

namespace Java.Util
{
    public class Locale
    {
        private readonly string _name;

        private Locale(string name)
        {
            _name = name;
        }

        /// <summary>The device's language setting, which is the process culture.</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name.Replace('-', '_'));

        public override string ToString() => _name;
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}
