/*
 * A named feature flag with a description and an on/off state, kept as JSON.
 */
namespace EvroRa.Services.FeatureFlags
{
	public class FeatureFlag
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public bool IsEnabled { get; set; }
	}
}
