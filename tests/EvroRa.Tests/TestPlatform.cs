/*
 * Gives Xamarin.Forms enough platform to create an Application and pages in a test process.
 * Main-thread work runs inline on the caller, and timers and the animation ticker run on
 * thread-pool timers. The runtime platform reads as Android, every named size is 14, system
 * resources are an empty dictionary, and app storage is a temporary folder. Init installs new
 * platform services on every call but registers the system resources provider only once. The
 * collection definition keeps its member classes from running in parallel with other collections,
 * since they change the same static state.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The least of a platform Xamarin.Forms needs before an Application or pages can be created:
    /// main-thread calls run inline on the calling thread, timers and the animation ticker run on
    /// thread-pool timers, RuntimePlatform is Android, and the system resources are empty.
    /// </summary>
    [CollectionDefinition(nameof(TestPlatform), DisableParallelization = true)]
    public class TestPlatformCollection
    {
    }

    public static class TestPlatform
    {
        private static readonly object _lock = new object();
        private static bool _initialized;

        public static void Init()
        {
            // The lock keeps two concurrent Init calls from both registering the provider.
            lock (_lock)
            {
                // Set each time: a test that started the phone may have put its own in place.
                Device.PlatformServices = new PlatformServices();
                Device.SetIdiom(TargetIdiom.Phone);
                // DependencyService registration is done once per process, tracked by
                // _initialized.
                if (!_initialized)
                {
                    DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                    _initialized = true;
                }
            }
        }

        private class PlatformServices : IPlatformServices
        {
            /// <summary>
            /// Together with BeginInvokeOnMainThread running the action at once, UI-thread work
            /// finishes before the calling method continues.
            /// </summary>
            public bool IsInvokeRequired => false;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => action();

            public Ticker CreateTicker() => new TimerTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// string.GetHashCode is randomized per process on .NET Core, so these hashes hold only
            /// within one test run.
            /// </summary>
            public string GetHash(string input) => input.GetHashCode().ToString("x");

            /// <summary>
            /// Returns the same value as GetHash.
            /// </summary>
            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>
            /// Every NamedSize maps to 14, whatever the element type.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                new HttpClient().GetStreamAsync(uri);

            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

            public void OpenUriAction(Uri uri)
            {
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest();

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                // Declared before the timer is built so the callback can capture it and dispose
                // its own timer once callback returns false. The first call comes after one
                // interval, then one every interval.
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }, null, interval, interval);
            }
        }

        private class TimerTicker : Ticker
        {
            private Timer _timer;

            /// <summary>
            /// Signals start at once and repeat every 16 ms, about 60 per second.
            /// </summary>
            protected override void EnableTimer() =>
                _timer = new Timer(_ => SendSignals(), null, 0, 16);

            /// <summary>
            /// The null check covers a disable that comes before any enable.
            /// </summary>
            protected override void DisableTimer() => _timer?.Dispose();
        }

        /// <summary>
        /// The app's own files (UriImageSource keeps its image cache there), in a temporary
        /// folder.
        /// </summary>
        class Store : IIsolatedStorageFile
        {
            /// <summary>
            /// One folder under the temp path, created on first use of Store and shared by every
            /// run, so files left there stay between runs.
            /// </summary>
            static readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "EvroRa.Tests.Store")).FullName;

            static string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            /// <summary>
            /// The time is read in UTC, so the resulting DateTimeOffset has a zero offset.
            /// </summary>
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(Full(path)));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
