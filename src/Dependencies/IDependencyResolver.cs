using Unity;

namespace EvroRa.Dependencies
{
    /// <summary>
    /// The app's dependency container, as the bootstrap code sees it.
    /// </summary>
    public interface IDependencyResolver
    {
        /// <summary>
        /// Registers TImplementation for TService; every resolve in this container shares one
        /// instance.
        /// </summary>
        void Register<TService, TImplementation>() where TImplementation : TService;

        /// <summary>
        /// The Unity container behind this resolver.
        /// </summary>
        IUnityContainer GetContainer();
    }
}
