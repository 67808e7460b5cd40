using Unity;
using Unity.Lifetime;

namespace EvroRa.Dependencies
{
    /// <summary>
    /// IDependencyResolver over a Unity container.
    /// </summary>
    public class UnityDependencyResolver : IDependencyResolver
    {
        private readonly IUnityContainer _container;

        public UnityDependencyResolver(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Registered with ContainerControlledLifetimeManager, like the services in AppBootstrap.
        /// </summary>
        public void Register<TService, TImplementation>() where TImplementation : TService
        {
            _container.RegisterType<TService, TImplementation>(new ContainerControlledLifetimeManager());
        }

        public IUnityContainer GetContainer()
        {
            return _container;
        }
    }
}
