// Stand-in for the Xamarin.Essentials package: the phone's camera and photo library. Each pick is
// handed to Picker, which the stand-in phone sets; the phone's user answers it with a file.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Takes a photo with the camera or picks one from the phone's photos.
    /// </summary>
    public static class MediaPicker
    {
        /// <summary>
        /// Asks the phone's user for a file: the argument is what for ("camera" or "photo"), the
        /// result the full path of the file given, or null when the user cancels. Set by the
        /// phone; while it is not set, every pick is cancelled.
        /// </summary>
        public static Func<string, Task<string>> Picker { get; set; }

        /// <summary>
        /// Opens the camera; the photo taken, or null when the user cancels.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync() => PickAsync(Picker, "camera");

        /// <summary>
        /// Opens the phone's photos; the photo chosen, or null when the user cancels.
        /// </summary>
        public static Task<FileResult> PickPhotoAsync() => PickAsync(Picker, "photo");

        internal static async Task<FileResult> PickAsync(Func<string, Task<string>> picker, string kind)
        {
            if (picker == null)
                return null;

            var path = await picker(kind);
            return string.IsNullOrEmpty(path) ? null : new FileResult(path);
        }
    }
}
