// Stand-in for the Xamarin.Essentials package: the phone's file picker. Each pick is handed to
// Picker, which the stand-in phone sets; the phone's user answers it with a file.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Picks a file from the phone's storage.
    /// </summary>
    public static class FilePicker
    {
        /// <summary>
        /// Asks the phone's user for a file: the argument is what for ("file"), the result the
        /// full path of the file given, or null when the user cancels. Set by the phone; while it
        /// is not set, every pick is cancelled.
        /// </summary>
        public static Func<string, Task<string>> Picker { get; set; }

        /// <summary>
        /// Opens the file picker; the file chosen, or null when the user cancels.
        /// </summary>
        public static Task<FileResult> PickAsync() => MediaPicker.PickAsync(Picker, "file");
    }
}
