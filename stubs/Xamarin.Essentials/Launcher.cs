// Stand-in for the Xamarin.Essentials package: handing an address to another app on the phone.
// Each address opened is queued in Opened for the stand-in phone to show.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens addresses in the app that handles them.
    /// </summary>
    public static class Launcher
    {
        private static readonly string[] _schemes = { "http", "https", "tel", "mailto" };

        /// <summary>
        /// The addresses the app asked the phone to open, oldest first. The phone takes them out
        /// to show them.
        /// </summary>
        public static ConcurrentQueue<string> Opened { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Whether an app on the phone handles the address: web, phone and mail addresses.
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            return Task.FromResult(CanOpen(uri));
        }

        public static Task<bool> CanOpenAsync(string uri) => CanOpenAsync(new Uri(uri));

        /// <summary>
        /// Opens the address.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Opened.Enqueue(uri.OriginalString);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        /// <summary>
        /// Opens the address when an app handles it; says whether it did.
        /// </summary>
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (!CanOpen(uri))
                return Task.FromResult(false);
            Opened.Enqueue(uri.OriginalString);
            return Task.FromResult(true);
        }

        public static Task<bool> TryOpenAsync(string uri) => TryOpenAsync(new Uri(uri));

        private static bool CanOpen(Uri uri)
        {
            return uri.IsAbsoluteUri && _schemes.Contains(uri.Scheme.ToLowerInvariant());
        }
    }
}
