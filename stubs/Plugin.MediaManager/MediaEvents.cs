// Stand-in for the event arguments and seek option of the Plugin.MediaManager package
// (namespace Plugin.MediaManager.Abstractions).
using System;

namespace Plugin.MediaManager.Abstractions
{
    /// <summary>Which item a seek applies to.</summary>
    public enum MediaSeekOption
    {
        Current
    }

    /// <summary>A media item ended.</summary>
    public class MediaFinishedEventArgs : EventArgs
    {
        public MediaFinishedEventArgs(string url) => Url = url;

        /// <summary>The address of the item that ended.</summary>
        public string Url { get; }
    }

    /// <summary>Another media item became the current one.</summary>
    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(string url) => Url = url;

        /// <summary>The address of the new current item.</summary>
        public string Url { get; }
    }
}
