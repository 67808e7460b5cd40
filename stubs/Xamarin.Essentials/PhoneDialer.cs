// Stand-in for the Xamarin.Essentials package: the phone's dialer. Each number is queued in
// Opened for the stand-in phone to show.
using System;
using System.Collections.Concurrent;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens the phone's dialer with a number.
    /// </summary>
    public static class PhoneDialer
    {
        /// <summary>
        /// The numbers the app asked the dialer to show, oldest first. The phone takes them out
        /// to show them.
        /// </summary>
        public static ConcurrentQueue<string> Opened { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Opens the dialer with the number filled in.
        /// </summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Opened.Enqueue(number);
        }
    }
}
