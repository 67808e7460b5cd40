using Xamarin.Essentials;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Small settings kept on the phone between runs (in Preferences), read and written by key.
    /// </summary>
    public static class SettingsHelper
    {
        /// <summary>
        /// Stores the flag under the key.
        /// </summary>
        public static void SaveSettings(string key, bool value)
        {
            Preferences.Set(key, value.ToString());
        }

        /// <summary>
        /// Stores the text under the key; null removes the key.
        /// </summary>
        public static void SaveSettings(string key, string value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// The flag stored under the key; false when none (or no flag) is stored.
        /// </summary>
        public static bool GetSettingsBoolean(string key)
        {
            return bool.TryParse(Preferences.Get(key, null), out var value) && value;
        }

        /// <summary>
        /// The text stored under the key; empty when none is stored.
        /// </summary>
        public static string GetSettingsString(string key)
        {
            return Preferences.Get(key, string.Empty);
        }
    }
}
