using System.Threading.Tasks;
using AndroidStandIn;
using Xunit;

namespace MyLibrary.App.Tests
{
    /// <summary>
    /// The app as its start (PhoneApp.Host) starts it: the replacement catalogue server in-process, the platform "This
    /// machine" in the settings file, MainApplication (which builds the container) and the device showing the first
    /// screen. Caches and settings live in a fresh temporary folder.
    /// </summary>
    public sealed class AppFixture : IAsyncLifetime
    {
        private PhoneApp.Host _host;

        public LibraryServer.Server Server => _host.Server;

        public Device Device => _host.Device;

        public async Task InitializeAsync()
        {
            _host = await PhoneApp.Host.StartAsync();
            _host.Device.Start();
        }

        public async Task DisposeAsync() => await _host.DisposeAsync();
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
