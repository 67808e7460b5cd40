using Unity;

namespace EvroRa.Dependencies
{
    /// <summary>
    /// The app-wide resolver. AppBootstrap.Init sets it; until then Current is null.
    /// </summary>
    public static class Resolver
    {
        /// <summary>
        /// The resolver set last by SetResolver.
        /// </summary>
        public static IDependencyResolver Current { get; private set; }

        /// <summary>
        /// Replaces the app-wide resolver.
        /// </summary>
        public static void SetResolver(IDependencyResolver resolver)
        {
            Current = resolver;
        }

        /// <summary>
        /// Resolves T from the current resolver's container.
        /// </summary>
        public static T Get<T>()
        {
            return Current.GetContainer().Resolve<T>();
        }
    }
}
