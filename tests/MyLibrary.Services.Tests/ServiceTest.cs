using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using Akavache.Sqlite3;
using AndroidStandIn;
using Autofac;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Services;
using LibraryServer;
using Newtonsoft.Json;
using Xunit;

namespace MyLibrary.Services.Tests
{
    /// <summary>
    /// The host's part, once for the run: the device that MainApplication lives on (network state, the app's strings)
    /// and a temporary folder of this test run for the settings file, the caches and the user's data folder, so that
    /// other test assemblies running at the same time share none of them.
    /// </summary>
    public sealed class Host : IDisposable
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory("mylibrary-services-tests").FullName;

        public Device Device { get; }

        public Host()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            Environment.SetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE", Path.Combine(Folder, "settings.json"));
            Device = new Device(new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
        }

        public void Dispose()
        {
            Device.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>The tests share the process-wide container, settings and caches, so they run one after another.</summary>
    [CollectionDefinition("Services")]
    public class ServicesCollection : ICollectionFixture<Host>
    {
    }

    /// <summary>
    /// Each test gets a fresh replacement server seeded with the shipped data, the platform "This machine" pointing at
    /// it, empty caches and the container as DependencyRegistration builds it. The seeded patron of Riverside (Sierra,
    /// library 1) is 21234000000001 with PIN 1234.
    /// </summary>
    [Collection("Services")]
    public abstract class ServiceTest : IAsyncLifetime
    {
        protected const string Card = "21234000000001";
        protected const string Pin = "1234";

        private readonly Host _host;

        protected ServiceTest(Host host)
        {
            _host = host;
        }

        protected Server Server { get; private set; }

        protected ISettings Settings => Get<ISettings>();

        public async Task InitializeAsync()
        {
            Server = await Server.StartAsync();
            Environment.SetEnvironmentVariable(MyLibraryUris.LocalServerSetting, Server.BaseUrl);
            var platform = MyLibraryUris.AllPlatFormsUri().Single(p => p.PlatformName == MyLibraryUris.LocalPlatformName);
            File.WriteAllText(Environment.GetEnvironmentVariable("MYLIBRARY_SETTINGS_FILE"),
                JsonConvert.SerializeObject(new Dictionary<string, string> { ["PlatformUri"] = JsonConvert.SerializeObject(platform) }));
            BlobCache.LocalMachine = new SQLitePersistentBlobCache(Path.Combine(_host.Folder, Guid.NewGuid().ToString("N") + ".json"));
            BlobCache.InMemory = new InMemoryBlobCache();
            DependencyRegistration.Register();
        }

        public Task DisposeAsync() => Server.DisposeAsync().AsTask();

        protected static T Get<T>() => DependencyContainer.Container.Resolve<T>();

        /// <summary>Reads the server's live data under its lock.</summary>
        protected T Held<T>(Func<Store, T> read)
        {
            lock (Server.Store)
            {
                return read(Server.Store);
            }
        }

        /// <summary>Chooses the library and signs its patron in, as the sign-in screen does.</summary>
        protected async Task SignIn(string card = Card, string pin = Pin, int library = 1)
        {
            Settings.CurrentLibraryId = library;
            var token = await Get<IAuthService>().GetAccessTokenForPatron(card, pin, library, false);
            Assert.False(token.HasError, string.Join("|", token.ErrorList.Select(e => e.Message)));
        }
    }
}
