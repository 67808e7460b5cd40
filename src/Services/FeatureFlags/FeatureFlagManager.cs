/*
 * Keeps the flag list as one JSON string in Xamarin.Essentials Preferences under a single key,
 * mirrored in the Features property. The constructor loads that string, first copying an embedded
 * JSON resource into Preferences when the key is absent. IsEnabled matches flags by the text of a
 * Features enum value. SetFeature changes a flag in memory and then rewrites the whole list to
 * Preferences.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EvroRa;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EvroRa.Services.FeatureFlags
{
	public class FeatureFlagManager : IFeatureFlagManager
	{
		private const string FEATURE_FLAGS_KEY = "FeatureFlags";
		public List<FeatureFlag> Features { get; private set; }

		public FeatureFlagManager()
		{
			LoadData();
		}

		public void SetFeatures(List<FeatureFlag> features)
		{
			string featuresString = JsonConvert.SerializeObject(features);
			// Preferences is written before the in-memory list is replaced, so a later LoadData
			// reads the same list.
			Preferences.Set(FEATURE_FLAGS_KEY, featuresString);
			Features = features;
		}

		// Features that are unknown or not loaded yet are treated as disabled
		public bool IsEnabled(Features feature)
		{
			return this.Features?.FirstOrDefault(x => x.Name == feature.ToString())?.IsEnabled ?? false;
		}

		public void SetFeature(string feature, bool isEnabled)
		{
			var featureFlagString = Preferences.Get(FEATURE_FLAGS_KEY, string.Empty);

			// When Preferences holds no flag string, SetFeature does nothing, even if Features is
			// already populated.
			if (!string.IsNullOrEmpty(featureFlagString))
			{
				var featureFlag = this.Features?.FirstOrDefault(x => x.Name == feature);

				if (featureFlag != null)
				{
					featureFlag.IsEnabled = isEnabled;
				}

				// The whole list is saved again even when no flag matched the given name.
				SetFeatures(this.Features);
			}
		}

		private void LoadData()
		{
			// Check if key exists, if not this must be the first time running app.
			// This is to seed values from local file
			if (!Preferences.ContainsKey(FEATURE_FLAGS_KEY))
			{
				LoadFromDisk();
			}

			string appPreferenceString = Preferences.Get(FEATURE_FLAGS_KEY, string.Empty);
			// If neither Preferences nor the embedded resource supplied JSON, the empty string
			// deserializes to null. Features is then null and IsEnabled returns false for every
			// feature.
			Features = JsonConvert.DeserializeObject<List<FeatureFlag>>(appPreferenceString);
		}

		private void LoadFromDisk()
		{
			const string embeddedFileName = "EvroRa.Services.FeatureFlags.ExperimentalFeatures.json";

			// The resource is looked up by its full manifest name in the assembly that defines
			// App.
			var assembly = typeof(App).GetTypeInfo().Assembly;
			var stream = assembly.GetManifestResourceStream(embeddedFileName);

			if (stream != null)
			{
				using (var reader = new StreamReader(stream))
				{
					var settingsJson = reader.ReadToEnd();
					Preferences.Set(FEATURE_FLAGS_KEY, settingsJson);
				}
			}
		}
	}
}
