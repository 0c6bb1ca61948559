// Stand-in for the Common Service Locator 1.x (Microsoft.Practices.ServiceLocation; not served here): the host sets the locator provider.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Only GetInstance&lt;TService&gt;; the library declares more.
    /// </summary>
    public interface IServiceLocator
    {
        TService GetInstance<TService>();
    }

    public static class ServiceLocator
    {
        private static Func<IServiceLocator> provider;

        public static IServiceLocator Current => provider?.Invoke() ?? throw new InvalidOperationException("No service locator provider is set.");

        public static void SetLocatorProvider(Func<IServiceLocator> newProvider) => provider = newProvider;
    }
}
