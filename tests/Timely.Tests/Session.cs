using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Timely.Device;

namespace Timely.Tests
{
    /// <summary>The stand-in phone started in-process with a new data folder, what it prints captured.</summary>
    public sealed class Session : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _printed = new StringWriter();
        private Phone _phone;

        public Session(params string[] args) : this(new CultureInfo("en-US"), args)
        {
        }

        public Session(CultureInfo locale, params string[] args)
        {
            Data = Path.Combine(Path.GetTempPath(), "timely-" + Guid.NewGuid());
            CultureInfo.CurrentCulture = locale;
            Console.SetOut(_printed);
            Restart(args);
        }

        public string Data { get; }

        /// <summary>What the phone printed as it happened, besides the screens.</summary>
        public string Printed => _printed.ToString();

        public string Screen { get; private set; }

        public void Restart(params string[] args)
        {
            _phone = Phone.Start(args.Concat(new[] { "--data", Data }).ToArray());
            Screen = Shown(_phone.Screen());
        }

        public string Send(params string[] lines)
        {
            foreach (var line in lines)
                Screen = Shown(_phone.Send(line));
            return Screen;
        }

        /// <summary>The screen as the tests compare it: lines end in \n, and the 🎄 that Warp adds to numbers on 25 December is left out.</summary>
        private static string Shown(string screen) => screen.Replace("\r", string.Empty).Replace("🎄", string.Empty);

        public void Dispose()
        {
            Console.SetOut(_console);
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
        }
    }
}
