// Stand-in for the Xamarin.Essentials package: the app's folders on the phone.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The app's folders.
    /// </summary>
    public static class FileSystem
    {
        private static string _appDataDirectory;

        /// <summary>
        /// The folder for the app's own data (preferences, cache). Defaults to
        /// LocalApplicationData/EvroRa; the phone and tests may point it elsewhere (null goes back
        /// to the default).
        /// </summary>
        public static string AppDataDirectory
        {
            get => _appDataDirectory ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvroRa");
            set => _appDataDirectory = value;
        }

        /// <summary>
        /// The app's cache folder, AppDataDirectory/cache; made when first asked for.
        /// </summary>
        public static string CacheDirectory
        {
            get
            {
                var path = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
