// Stand-in for the Xamarin.Essentials package: the phone's clipboard, kept in memory.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The phone's clipboard.
    /// </summary>
    public static class Clipboard
    {
        /// <summary>
        /// What the clipboard holds now (null when empty); for the phone and tests to read.
        /// </summary>
        public static string Text { get; private set; }

        /// <summary>
        /// Raised when the clipboard's text changes.
        /// </summary>
        public static event EventHandler<EventArgs> ClipboardContentChanged;

        /// <summary>
        /// Puts text on the clipboard; null or empty text empties it.
        /// </summary>
        public static Task SetTextAsync(string text)
        {
            Text = string.IsNullOrEmpty(text) ? null : text;
            ClipboardContentChanged?.Invoke(null, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
