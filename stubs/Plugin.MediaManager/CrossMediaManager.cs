// Stand-in for CrossMediaManager and IMediaManager of the Plugin.MediaManager package. There is
// no video here: the manager records what is playing (State, CurrentUrl, Position) so the phone
// can show it, and Finish lets the phone end the current video.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions;

namespace Plugin.MediaManager
{
    /// <summary>The one media manager of the app.</summary>
    public static class CrossMediaManager
    {
        static readonly Lazy<IMediaManager> _current = new Lazy<IMediaManager>(() => new MediaManagerImplementation());

        /// <summary>The media manager.</summary>
        public static IMediaManager Current => _current.Value;
    }

    /// <summary>Whether media is playing.</summary>
    public enum MediaPlayerState
    {
        Stopped,
        Playing,
        Paused
    }

    /// <summary>Plays one media item at a time.</summary>
    public interface IMediaManager
    {
        /// <summary>Whether a finished item starts over.</summary>
        bool Repeat { get; set; }

        /// <summary>Whether the current item plays, is paused or stopped.</summary>
        MediaPlayerState State { get; }

        /// <summary>The address of the current item, or null.</summary>
        string CurrentUrl { get; }

        /// <summary>How far the current item has played.</summary>
        TimeSpan Position { get; }

        /// <summary>Raised when the current item ends.</summary>
        event EventHandler<MediaFinishedEventArgs> MediaFinished;

        /// <summary>Raised when another item becomes the current one.</summary>
        event EventHandler<MediaItemEventArgs> MediaItemChanged;

        /// <summary>Plays the item at url from its start.</summary>
        Task Play(string url);

        /// <summary>Plays (or resumes) the current item.</summary>
        Task Play();

        Task Pause();

        /// <summary>Stops and rewinds the current item.</summary>
        Task Stop();

        /// <summary>Moves the play position to the given time.</summary>
        Task Seek(TimeSpan position, MediaSeekOption option);

        /// <summary>Ends play at the given position (TimeSpan.Zero: no limit).</summary>
        void StopAfter(TimeSpan position);

        /// <summary>
        /// Ends the current item as if it had played to its end: raises MediaFinished, then starts
        /// over when Repeat is on, else stops. (Here there is no video to reach its end by itself.)
        /// </summary>
        void Finish();
    }

    sealed class MediaManagerImplementation : IMediaManager
    {
        readonly Stopwatch _clock = new Stopwatch();
        TimeSpan _offset;
        TimeSpan _stopAfter;

        public bool Repeat { get; set; }

        public MediaPlayerState State { get; private set; }

        public string CurrentUrl { get; private set; }

        public TimeSpan Position
        {
            get
            {
                var position = _offset + _clock.Elapsed;
                return _stopAfter > TimeSpan.Zero && position > _stopAfter ? _stopAfter : position;
            }
        }

        public event EventHandler<MediaFinishedEventArgs> MediaFinished;

        public event EventHandler<MediaItemEventArgs> MediaItemChanged;

        public Task Play(string url)
        {
            var changed = url != CurrentUrl;
            CurrentUrl = url;
            Rewind();
            State = MediaPlayerState.Playing;
            _clock.Start();
            if (changed)
                MediaItemChanged?.Invoke(this, new MediaItemEventArgs(url));
            return Task.CompletedTask;
        }

        public Task Play()
        {
            if (CurrentUrl != null)
            {
                State = MediaPlayerState.Playing;
                _clock.Start();
            }
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            if (State == MediaPlayerState.Playing)
            {
                _clock.Stop();
                State = MediaPlayerState.Paused;
            }
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            Rewind();
            State = MediaPlayerState.Stopped;
            return Task.CompletedTask;
        }

        public Task Seek(TimeSpan position, MediaSeekOption option)
        {
            _offset = position < TimeSpan.Zero ? TimeSpan.Zero : position;
            if (State == MediaPlayerState.Playing)
                _clock.Restart();
            else
                _clock.Reset();
            return Task.CompletedTask;
        }

        public void StopAfter(TimeSpan position) => _stopAfter = position;

        public void Finish()
        {
            if (CurrentUrl == null || State == MediaPlayerState.Stopped)
                return;
            var url = CurrentUrl;
            if (Repeat)
            {
                var playing = State == MediaPlayerState.Playing;
                Rewind();
                if (playing)
                    _clock.Start();
            }
            else
            {
                Rewind();
                State = MediaPlayerState.Stopped;
            }
            MediaFinished?.Invoke(this, new MediaFinishedEventArgs(url));
        }

        void Rewind()
        {
            _clock.Reset();
            _offset = TimeSpan.Zero;
        }
    }
}
