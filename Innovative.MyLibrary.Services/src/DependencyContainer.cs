/*
 * Exposes a settable static Autofac container that services resolve dependencies from.
 */
using Autofac;

namespace Innovative.MyLibrary.Services
{
    public static class DependencyContainer
    {
        public static IContainer Container { get; set; }
    }
}
