using System.Collections.Generic;

namespace EvroRa.Services.FeatureFlags
{
    /// <summary>
    /// The feature flags in force; unknown or unloaded features count as off.
    /// </summary>
    public interface IFeatureFlagManager
    {
        /// <summary>
        /// Every flag, as shown and edited on the hidden environment page.
        /// </summary>
        List<FeatureFlag> Features { get; }

        bool IsEnabled(Features feature);

        /// <summary>
        /// Replaces every flag and keeps the list for later runs.
        /// </summary>
        void SetFeatures(List<FeatureFlag> features);
    }
}
