// Stand-in for the Xamarin.Essentials package: the phone's share sheet. Each request is queued
// in Opened for the stand-in phone to show.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file to share.
    /// </summary>
    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath)
            : base(fullPath)
        {
        }
    }

    /// <summary>
    /// A request to share one file.
    /// </summary>
    public class ShareFileRequest
    {
        /// <summary>
        /// The share sheet's title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The file to share.
        /// </summary>
        public ShareFile File { get; set; }
    }

    /// <summary>
    /// Opens the phone's share sheet.
    /// </summary>
    public static class Share
    {
        /// <summary>
        /// The share requests the app made, oldest first. The phone takes them out to show them.
        /// </summary>
        public static ConcurrentQueue<ShareFileRequest> Opened { get; } = new ConcurrentQueue<ShareFileRequest>();

        /// <summary>
        /// Shows the share sheet for the request's file.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (request.File == null)
                throw new ArgumentException("A share request needs a file.", nameof(request));
            Opened.Enqueue(request);
            return Task.CompletedTask;
        }
    }
}
