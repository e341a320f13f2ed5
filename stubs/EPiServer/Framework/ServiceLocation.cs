// Stand-in for EPiServer.ServiceLocation (CMS service locator): hands on to Microsoft.Extensions.DependencyInjection.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.ServiceLocation
{
    public interface IServiceLocator
    {
        TService GetInstance<TService>();
        object GetInstance(Type serviceType);
        bool TryGetExistingInstance<TService>(out TService instance);
    }

    public static class ServiceLocator
    {
        public static IServiceLocator Current { get; private set; }

        public static void SetLocator(IServiceLocator locator) => Current = locator;
    }

    /// <summary>Locator over a built service provider; concrete classes nobody registered are built with constructor injection.</summary>
    public class ServiceProviderLocator : IServiceLocator, IServiceProvider
    {
        private readonly IServiceProvider _provider;

        public ServiceProviderLocator(IServiceProvider provider) => _provider = provider;

        /// <summary>
        /// Unlike the IServiceProvider contract, which returns null for an unknown service, this
        /// throws InvalidOperationException; unregistered interfaces and abstract classes end
        /// there.
        /// </summary>
        public object GetService(Type serviceType)
        {
            object service = _provider.GetService(serviceType);
            if (service == null && serviceType.IsClass && !serviceType.IsAbstract)
            {
                service = ActivatorUtilities.CreateInstance(_provider, serviceType);
            }
            return service ?? throw new InvalidOperationException("No service registered for " + serviceType.FullName);
        }

        public TService GetInstance<TService>() => (TService)GetService(typeof(TService));

        public object GetInstance(Type serviceType) => GetService(serviceType);

        public bool TryGetExistingInstance<TService>(out TService instance)
        {
            instance = (TService)_provider.GetService(typeof(TService));
            return instance != null;
        }
    }

    public struct Injected<T>
    {
        public T Service => ServiceLocator.Current.GetInstance<T>();
    }

    public class ServiceConfigurationContext
    {
        public ServiceConfigurationContext(IServiceCollection services) => Services = services;

        public IServiceCollection Services { get; }
    }

    public interface IConfigurableModule
    {
        void ConfigureContainer(ServiceConfigurationContext context);
    }
}
