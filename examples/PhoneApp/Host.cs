using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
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
    /// the settings file is given, the device is a fresh one, since the server's data is fresh too: its folder is made once
    /// a process (the app's settings keep their path for the process) and emptied for each host.
    /// </summary>
    public sealed class Host : IAsyncDisposable
    {
        private static string _folder;

        public LibraryServer.Server Server { get; private set; }

        public Device Device { get; private set; }

        public static async Task<Host> StartAsync()
        {
            var host = new Host { Server = await LibraryServer.Server.StartAsync() };
            Environment.SetEnvironmentVariable(MyLibraryUris.LocalServerSetting, host.Server.BaseUrl);

            var settingsFile = Environment.GetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE");
            var fresh = string.IsNullOrEmpty(settingsFile) || _folder != null && settingsFile.StartsWith(_folder);
            if (fresh)
            {
                if (_folder == null)
                {
                    _folder = Directory.CreateTempSubdirectory("mylibrary-device").FullName;
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(_folder, true);
                }
                settingsFile = Path.Combine(_folder, "settings.json");
                Environment.SetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE", settingsFile);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
                File.Delete(settingsFile);
                BlobCache.LocalMachine.InvalidateAll();
                BlobCache.InMemory.InvalidateAll();
            }

            var settings = File.Exists(settingsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(settingsFile))
                : new Dictionary<string, string>();
            var platform = MyLibraryUris.AllPlatFormsUri().Single(p => p.PlatformName == MyLibraryUris.LocalPlatformName);
            settings["PlatformUri"] = JsonConvert.SerializeObject(platform);
            File.WriteAllText(settingsFile, JsonConvert.SerializeObject(settings));

            host.Device = new Device(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            return host;
        }

        /// <summary>
        /// The app closed and started again on the same device and server: settings and the file cache stay, what the
        /// app held in memory goes. Returns the first screen.
        /// </summary>
        public string Restart()
        {
            Device.Dispose();
            BlobCache.InMemory.InvalidateAll();
            Device = new Device(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            return Device.Start();
        }

        public async ValueTask DisposeAsync()
        {
            Device.Dispose();
            await Server.StopAsync();
        }
    }
}
