using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Services;
using LibraryServer;
using Xunit;

namespace MyLibrary.Services.Tests
{
    /// <summary>The tests share the process-wide container, settings and caches, so they run one after another.</summary>
    [CollectionDefinition("Services")]
    public class ServicesCollection
    {
    }

    /// <summary>
    /// Each test gets the host's part as the app's start does it (PhoneApp.Host: a fresh replacement server seeded with
    /// the shipped data, the platform "This machine" pointing at it, empty caches, and the device that MainApplication
    /// lives on, not started) and the container as DependencyRegistration builds it. The seeded patron of Riverside (Sierra,
    /// library 1) is 21234000000001 with PIN 1234.
    /// </summary>
    [Collection("Services")]
    public abstract class ServiceTest : IAsyncLifetime
    {
        protected const string Card = "21234000000001";
        protected const string Pin = "1234";

        private PhoneApp.Host _host;

        protected Server Server => _host.Server;

        protected ISettings Settings => Get<ISettings>();

        public async Task InitializeAsync()
        {
            _host = await PhoneApp.Host.StartAsync();
            DependencyRegistration.Register();
        }

        public Task DisposeAsync() => _host.DisposeAsync().AsTask();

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
