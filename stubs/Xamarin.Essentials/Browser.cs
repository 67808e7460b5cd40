// Stand-in for the Xamarin.Essentials package: opening a page in the phone's browser. Each
// request is queued in Opened for the stand-in phone to show.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Where the browser opens a page.
    /// </summary>
    public enum BrowserLaunchMode
    {
        /// <summary>
        /// In a browser inside the app.
        /// </summary>
        SystemPreferred,

        /// <summary>
        /// In the phone's own browser app.
        /// </summary>
        External,
    }

    /// <summary>
    /// Opens pages in the phone's browser.
    /// </summary>
    public static class Browser
    {
        /// <summary>
        /// The addresses the app asked the browser to open, oldest first. The phone takes them
        /// out to show them.
        /// </summary>
        public static ConcurrentQueue<string> Opened { get; } = new ConcurrentQueue<string>();

        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            return OpenAsync(new Uri(uri), launchMode);
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (!uri.IsAbsoluteUri)
                throw new ArgumentException("The browser opens absolute addresses only.", nameof(uri));

            Opened.Enqueue(uri.OriginalString);
            return Task.CompletedTask;
        }
    }
}
