using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using AndroidStandIn;
using Innovative.MyLibrary.Domain;
using MyLibrary;
using Newtonsoft.Json;

namespace PhoneApp
{
    /// <summary>
    /// The host's part of the phone app: starts the replacement catalogue server on a free loopback port, stores the
    /// platform setting so that the app talks to it, and creates MainApplication on the device (Device.Start or Run opens
    /// its launcher activity). The device keeps its settings in MYLIBRARY_SETTINGS_FILE and its caches under XDG_DATA_HOME; unless
    /// the settings file is given, a fresh folder is used, since the server's data is fresh too.
    /// </summary>
    public sealed class Host : IAsyncDisposable
    {
        private string _folder;

        public LibraryServer.Server Server { get; private set; }

        public Device Device { get; private set; }

        public static async Task<Host> StartAsync()
        {
            var host = new Host { Server = await LibraryServer.Server.StartAsync() };
            Environment.SetEnvironmentVariable(MyLibraryUris.LocalServerSetting, host.Server.BaseUrl);

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE")))
            {
                host._folder = Directory.CreateTempSubdirectory("mylibrary-device").FullName;
                Environment.SetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE", Path.Combine(host._folder, "settings.json"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", host._folder);
            }

            var settingsFile = Environment.GetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE");
            var settings = File.Exists(settingsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(settingsFile))
                : new Dictionary<string, string>();
            var platform = MyLibraryUris.AllPlatFormsUri().Single(p => p.PlatformName == MyLibraryUris.LocalPlatformName);
            settings["PlatformUri"] = JsonConvert.SerializeObject(platform);
            File.WriteAllText(settingsFile, JsonConvert.SerializeObject(settings));

            host.Device = new Device(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            return host;
        }

        public async ValueTask DisposeAsync()
        {
            Device.Dispose();
            await Server.StopAsync();
            if (_folder != null)
            {
                Environment.SetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE", null);
                Directory.Delete(_folder, true);
            }
        }
    }
}
