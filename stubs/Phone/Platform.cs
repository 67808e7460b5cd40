// The stand-in phone (stubs/Phone): the platform Xamarin.Forms runs on here, in place of Android
// and its renderers: one main thread with its queue, timers on a virtual clock, the device's
// sizes and idiom, system styles, an animation ticker that finishes animations at once, and the
// pending camera/photo/file picks that the user answers with `file PATH`.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvroRa.Phone
{
    /// <summary>
    /// The phone's main thread: a queue that runs every BeginInvokeOnMainThread and every async
    /// continuation made on it, on the one thread that pumps it (the program's main thread, or
    /// the thread calling <see cref="Phone.Run"/>). It counts the async void methods started on it
    /// (event handlers, commands) that have not finished.
    /// </summary>
    public sealed class MainThread : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent _posted = new AutoResetEvent(false);
        readonly object _turn = new object();
        int _ownerThreadId = -1;
        int _operations;

        /// <summary>Raised (on the main thread) with what queued work threw; a phone would crash.</summary>
        public event Action<Exception> Error;

        /// <summary>Async void methods started on the main thread and not finished yet.</summary>
        public int Operations => Volatile.Read(ref _operations);

        /// <summary>True on the thread that pumps the queue now.</summary>
        public bool IsCurrent => Environment.CurrentManagedThreadId == Volatile.Read(ref _ownerThreadId);

        /// <summary>Set while animations run: one pass finishes every running animation.</summary>
        internal Action TickerPass { get; set; }

        internal bool TickerEnabled { get; set; }

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Enqueue((d, state));
            _posted.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
                if (error != null) throw new TargetInvocationException(error);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>
        /// Makes the calling thread the main thread until the result is disposed; another thread
        /// that enters meanwhile waits its turn.
        /// </summary>
        public IDisposable Enter()
        {
            Monitor.Enter(_turn);
            var previousOwner = Volatile.Read(ref _ownerThreadId);
            var previousContext = Current;
            Volatile.Write(ref _ownerThreadId, Environment.CurrentManagedThreadId);
            SetSynchronizationContext(this);
            return new Exit(() =>
            {
                SetSynchronizationContext(previousContext);
                Volatile.Write(ref _ownerThreadId, previousOwner);
                Monitor.Exit(_turn);
            });
        }

        /// <summary>
        /// Runs what is queued, and what that queues, until the queue is empty; lets running
        /// animations finish in between. Returns how many items ran.
        /// </summary>
        public int Drain()
        {
            var ran = 0;
            var ticks = 0;
            while (true)
            {
                var before = ran;
                while (_queue.TryDequeue(out var item))
                {
                    ran++;
                    try { item.Callback(item.State); }
                    catch (Exception e) { Error?.Invoke(e); }
                }

                // One ticker pass, and another only while the last one led to more work (so an
                // animation that repeats for ever does not keep the thread busy).
                if (TickerEnabled && TickerPass != null && ticks < 50 && (ticks == 0 || ran > before))
                {
                    ticks++;
                    try { TickerPass(); }
                    catch (Exception e) { Error?.Invoke(e); }
                    if (!_queue.IsEmpty) continue;
                }

                return ran;
            }
        }

        /// <summary>Waits until something is queued, at most this long; true when something is.</summary>
        public bool WaitForWork(TimeSpan timeout) => !_queue.IsEmpty || _posted.WaitOne(timeout) || !_queue.IsEmpty;

        sealed class Exit : IDisposable
        {
            Action _action;
            public Exit(Action action) => _action = action;
            public void Dispose() { _action?.Invoke(); _action = null; }
        }
    }

    /// <summary>
    /// The phone's clock for Device.StartTimer: it stands still until <see cref="Phone"/> lets
    /// time pass (`idle SECONDS`), so timers fire in a known order.
    /// </summary>
    public sealed class VirtualClock
    {
        readonly object _gate = new object();
        readonly List<(TimeSpan Due, TimeSpan Interval, Func<bool> Callback, long Order)> _timers = new List<(TimeSpan, TimeSpan, Func<bool>, long)>();
        long _order;

        /// <summary>Virtual time since the phone started.</summary>
        public TimeSpan Now { get; internal set; }

        /// <summary>Timers waiting to fire.</summary>
        public int Count { get { lock (_gate) return _timers.Count; } }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.FromMilliseconds(1)) interval = TimeSpan.FromMilliseconds(1);
            lock (_gate) _timers.Add((Now + interval, interval, callback, _order++));
        }

        /// <summary>Takes out the timer with this callback, if it waits.</summary>
        internal void Cancel(Func<bool> callback)
        {
            lock (_gate) _timers.RemoveAll(t => t.Callback == callback);
        }

        /// <summary>Takes out the earliest timer due at or before this time.</summary>
        internal bool TakeDue(TimeSpan until, out (TimeSpan Due, TimeSpan Interval, Func<bool> Callback, long Order) timer)
        {
            lock (_gate)
            {
                timer = default;
                var index = -1;
                for (var i = 0; i < _timers.Count; i++)
                {
                    var t = _timers[i];
                    if (t.Due <= until && (index < 0 || t.Due < _timers[index].Due || (t.Due == _timers[index].Due && t.Order < _timers[index].Order)))
                        index = i;
                }

                if (index < 0) return false;
                timer = _timers[index];
                _timers.RemoveAt(index);
                return true;
            }
        }

        internal void Again((TimeSpan Due, TimeSpan Interval, Func<bool> Callback, long Order) timer)
        {
            lock (_gate) _timers.Add((timer.Due + timer.Interval, timer.Interval, timer.Callback, _order++));
        }
    }

    /// <summary>Xamarin.Forms' platform services as an Android phone would give them.</summary>
    public sealed class PhonePlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly Phone _phone;

        public PhonePlatformServices(Phone phone) => _phone = phone;

        public bool IsInvokeRequired => !_phone.MainThread.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _phone.MainThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker(_phone.MainThread);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's text sizes, in device units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage(Path.Combine(_phone.DataDirectory, "isolated"));

        public void OpenUriAction(Uri uri) => _phone.Notice("opened: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => _phone.Clock.StartTimer(interval, callback);

        public void QuitApplication() => _phone.Notice("the app quit");

        /// <summary>A rough size: about 8 units a character of text, 20 a line.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
            var width = Math.Max(40, text.Length * 8.0);
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0) width = Math.Min(width, widthConstraint);
            var lines = Math.Max(1, Math.Ceiling(text.Length * 8.0 / Math.Max(1, width)));
            return new SizeRequest(new Size(width, 20 * lines));
        }
    }

    /// <summary>A 6.1" Android phone: 1080 × 2340 pixels at 2.75 pixels a unit.</summary>
    public sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
        public override double ScalingFactor => 2.75;
    }

    /// <summary>The system's text styles (Device.Styles), as Android's platform gives them.</summary>
    public sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size) => resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }

    /// <summary>Runs animations to their end at once: each pass on the main thread finishes them.</summary>
    sealed class PhoneTicker : Ticker
    {
        readonly MainThread _mainThread;

        public PhoneTicker(MainThread mainThread)
        {
            _mainThread = mainThread;
            _mainThread.TickerPass = SendFinish;
        }

        protected override void EnableTimer()
        {
            _mainThread.TickerEnabled = true;
            _mainThread.Post(_ => { }, null);
        }

        protected override void DisableTimer() => _mainThread.TickerEnabled = false;
    }

    /// <summary>Application storage (Xamarin.Forms' isolated store) in a folder of the phone's data.</summary>
    sealed class PhoneStorage : IIsolatedStorageFile
    {
        readonly string _root;
        public PhoneStorage(string root) => _root = root;
        string Full(string path) => Path.Combine(_root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>
    /// Camera, photo and file picks waiting for the phone's user. The app-side pickers (the
    /// platform's camera and gallery) call <see cref="PickAsync"/> and await the path; the user
    /// answers with `file PATH` (or `cancel`/`back`, which gives null).
    /// </summary>
    public static class PhonePicks
    {
        static readonly object Gate = new object();
        static TaskCompletionSource<string> _pending;
        static string _kind;

        /// <summary>The pick waiting for the user, or null: completes with the file's full path, or null when cancelled.</summary>
        public static TaskCompletionSource<string> Pending { get { lock (Gate) return _pending; } }

        /// <summary>What the waiting pick is for: "camera", "photo", "file" (or what the picker said).</summary>
        public static string PendingKind { get { lock (Gate) return _kind; } }

        /// <summary>Raised (on the caller's thread) when a pick starts waiting.</summary>
        public static event EventHandler RequestAdded;

        /// <summary>
        /// Opens a pick of this kind and waits for the user: the full path of the file given, or
        /// null when the user cancels. A pick still waiting is cancelled first.
        /// </summary>
        public static Task<string> PickAsync(string kind)
        {
            var pick = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<string> previous;
            lock (Gate)
            {
                previous = _pending;
                _pending = pick;
                _kind = kind ?? "file";
            }

            previous?.TrySetResult(null);
            RequestAdded?.Invoke(null, EventArgs.Empty);
            return pick.Task;
        }

        /// <summary>The user gives this file; false when no pick is waiting.</summary>
        public static bool Answer(string fullPath) => Close(fullPath);

        /// <summary>The user closes the picker without a file; false when no pick is waiting.</summary>
        public static bool Cancel() => Close(null);

        static bool Close(string result)
        {
            TaskCompletionSource<string> pick;
            lock (Gate)
            {
                pick = _pending;
                _pending = null;
                _kind = null;
            }

            return pick != null && pick.TrySetResult(result);
        }
    }
}
