/*
 * Lists every typed service the Autofac container registers and resolves each one, so a
 * registration whose dependencies cannot be built fails here. The App collection means the fixture
 * has already started the app and built the container.
 */
using System.Linq;
using Autofac;
using Autofac.Core;
using Innovative.MyLibrary.Services;
using Xunit;

namespace MyLibrary.App.Tests
{
    [Collection("App")]
    public class ContainerTests
    {
        [Fact]
        public void EveryRegisteredServiceResolves()
        {
            var container = DependencyContainer.Container;
            var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<TypedService>().ToList();

            Assert.Contains(services, s => s.ServiceType == typeof(ViewModels.MyAccountViewModel));
            foreach (var service in services)
            {
                Assert.NotNull(container.ResolveService(service));
            }
        }
    }
}
