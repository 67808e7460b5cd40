// Stand-in for the Xamarin.Essentials package: the app's preferences, kept in a JSON file in
// FileSystem.AppDataDirectory.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Small text settings by key, kept in FileSystem.AppDataDirectory/preferences.json.
    /// </summary>
    public static class Preferences
    {
        private const string FileName = "preferences.json";
        private static readonly object _gate = new object();

        public static bool ContainsKey(string key)
        {
            lock (_gate)
            {
                return Load().ContainsKey(key);
            }
        }

        /// <summary>
        /// The value stored under the key, or defaultValue when there is none.
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            lock (_gate)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Stores the value under the key; a null value removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }

            lock (_gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public static void Remove(string key)
        {
            lock (_gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, FileName);

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();

            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path, Encoding.UTF8))
                ?? new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            var path = FilePath;
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented), Encoding.UTF8);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }
    }
}
