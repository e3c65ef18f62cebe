using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidStandIn;
using Innovative.MyLibrary.Domain;
using Newtonsoft.Json;
using Xunit;

namespace MyLibrary.App.Tests
{
    /// <summary>
    /// The app as its host starts it: the replacement catalogue server in-process, the platform "This machine" in
    /// the settings file, MainApplication (which builds the container) and the device showing the first screen.
    /// Caches and settings live in a fresh temporary folder.
    /// </summary>
    public sealed class AppFixture : IAsyncLifetime
    {
        private string _folder;

        public LibraryServer.Server Server { get; private set; }

        public Device Device { get; private set; }

        public async Task InitializeAsync()
        {
            var folder = _folder = Directory.CreateTempSubdirectory("mylibrary-app-tests").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            Server = await LibraryServer.Server.StartAsync();
            Environment.SetEnvironmentVariable(MyLibraryUris.LocalServerSetting, Server.BaseUrl);

            var platform = MyLibraryUris.AllPlatFormsUri().Single(p => p.PlatformName == MyLibraryUris.LocalPlatformName);
            var settingsFile = Path.Combine(folder, "settings.json");
            File.WriteAllText(settingsFile, JsonConvert.SerializeObject(new Dictionary<string, string> { ["PlatformUri"] = JsonConvert.SerializeObject(platform) }));
            Environment.SetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE", settingsFile);

            Device = new Device(new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
            Device.Start();
        }

        public async Task DisposeAsync()
        {
            Device.Dispose();
            await Server.DisposeAsync();
            Directory.Delete(_folder, true);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
