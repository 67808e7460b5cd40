// Stand-in for the Akavache package: the static entry point to the app's caches.
using System;
using System.IO;
using System.Reflection;

namespace Akavache
{
    /// <summary>
    /// Holds the caches. Their files live under DataDirectory.
    /// </summary>
    public static class BlobCache
    {
        private static readonly object _gate = new object();
        private static string _applicationName;
        private static string _dataDirectory;
        private static ISecureBlobCache _secure;

        /// <summary>
        /// Names the app's storage location. Defaults to the entry assembly's name.
        /// </summary>
        public static string ApplicationName
        {
            get => _applicationName ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "Akavache";
            set => _applicationName = value;
        }

        /// <summary>
        /// The folder that holds the caches' files. Defaults to
        /// LocalApplicationData/ApplicationName; set it to keep the data elsewhere (the phone, tests).
        /// Setting null goes back to the default.
        /// </summary>
        public static string DataDirectory
        {
            get => _dataDirectory ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName);
            set => _dataDirectory = value;
        }

        /// <summary>
        /// The encrypted cache, kept in DataDirectory/secret. It encrypts through the
        /// IEncryptionProvider registered with Splat.
        /// </summary>
        public static ISecureBlobCache Secure
        {
            get
            {
                lock (_gate)
                {
                    return _secure ?? (_secure = new FileBlobCache(() => Path.Combine(DataDirectory, "secret")));
                }
            }
        }
    }
}
