/*
 * Registers dispatcher, file picker and feature flag services on a dependency resolver. When no
 * resolver is passed it falls back to Resolver.Current. Both Init overloads simply forward to
 * RegisterDependencies, which registers through IDependencyResolver.Register without naming a
 * lifetime.
 */
using EvroRa.Dependencies;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;
using EvroRa.Services.Interface;

namespace EvroRa
{
    public class BootstrapBase
    {
        public static void Init()
        {
            RegisterDependencies();
        }

        public static void Init(IDependencyResolver resolver)
        {
            RegisterDependencies(resolver);
        }

        public static void RegisterDependencies()
        {
            RegisterDependencies(Resolver.Current);
        }

        public static void RegisterDependencies(IDependencyResolver resolver)
        {
            resolver.Register<IDispatcherService, DispatcherService>();
            resolver.Register<IFilePicker, LocalFilePicker>();
            resolver.Register<IFeatureFlagManager, FeatureFlagManager>();
        }
    }
}
