// The stand-in phone (stubs/Phone): what the app's platform head does, in order: the app's
// bootstrap, the platform's implementations of the app's interfaces that only a platform
// provides, `new App()`, its start, the first page (HsidJumpPage) and the idle timer's timeout.
// Phone.csproj compiles this file only once App, AppBootstrap, BootstrapBase and AppConfig are in
// the app's build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Dependencies;
using EvroRa.Helpers;
using EvroRa.Interfaces;
using EvroRa.Services;
using EvroRa.Services.Interface;
using EvroRa.ViewModel;
using Unity;
using Xamarin.Forms;

namespace EvroRa.Phone
{
    public partial class Phone
    {
        partial void StartApp(ref bool started)
        {
            Globals.SetGlobals(new PhoneGlobals());
            AppBootstrap.Init();
            BootstrapBase.Init();
            RegisterPlatform();

            var app = new App();
            app.SendStart();
            ServerUrl = AppConfig.Url;
            Watch(Resolver.Get<INavigationService>().PushAsync<HsidJumpPageViewModel>());
            started = true;
        }

        /// <summary>After "Idle" true: AppConfig.AppTimeoutInSeconds less WarningTimeBeforeTimeout, read each time the idle time starts.</summary>
        partial void AppIdleTimeout(ref TimeSpan? timeout)
            => timeout = TimeSpan.FromSeconds(Math.Max(1, AppConfig.AppTimeoutInSeconds - AppConfig.WarningTimeBeforeTimeout));

        /// <summary>The platform's implementations of the app's interfaces, through both of the app's lookups.</summary>
        void RegisterPlatform()
        {
            var platform = new PhonePlatform(this);
            DependencyService.RegisterSingleton<ILocalize>(platform);
            DependencyService.RegisterSingleton<IWebViewService>(platform);
            DependencyService.RegisterSingleton<IAccessibilityManager>(platform);
            DependencyService.RegisterSingleton<ICalculateTextWidth>(platform);
            DependencyService.RegisterSingleton<IPDFConverter>(platform);
            DependencyService.RegisterSingleton<IPlatformService>(platform);
            DependencyService.RegisterSingleton<IImageService>(platform);
            DependencyService.RegisterSingleton<IAdobeAnalyticsService>(platform);
            DependencyService.RegisterSingleton<IFileService>(platform);

            var container = Resolver.Current.GetContainer();
            void Register<T>(T instance)
            {
                if (!container.IsRegistered<T>()) container.RegisterInstance(instance);
            }

            Register<ILocalize>(platform);
            Register<IWebViewService>(platform);
            Register<IAccessibilityManager>(platform);
            Register<ICalculateTextWidth>(platform);
            Register<IPDFConverter>(platform);
            Register<IPlatformService>(platform);
            Register<IImageService>(platform);
            Register<IAdobeAnalyticsService>(platform);
            Register<IFileService>(platform);
        }

        async void Watch(Task task)
        {
            try { await task; }
            catch (Exception e) { Crashed(e); }
        }

        /// <summary>The phone's own implementations of the app's platform interfaces.</summary>
        sealed class PhonePlatform : ILocalize, IWebViewService, IAccessibilityManager, ICalculateTextWidth, IPDFConverter,
            IPlatformService, IImageService, IAdobeAnalyticsService, IFileService
        {
            readonly Phone _phone;

            public PhonePlatform(Phone phone) => _phone = phone;

            // ILocalize: the phone is set to US English.
            public CultureInfo GetCurrentCultureInfo() => new CultureInfo("en-US");

            public void SetLocale(CultureInfo ci)
            {
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
                CultureInfo.DefaultThreadCurrentCulture = ci;
                CultureInfo.DefaultThreadCurrentUICulture = ci;
            }

            // IWebViewService: the web views' cookies.
            public void ClearCookies() => _phone.Browser.ClearCookies();

            // IAccessibilityManager: no screen reader is on; spoken text is printed.
            public bool IsAccessabilityFeatureEnabled => false;

            public void SpeakText(string text) => _phone.Notice("spoken: " + text);

            // ICalculateTextWidth: about 8 units a character.
            public double CalculateWidth(string text) => (text ?? "").Length * 8.0;

            // IPDFConverter: a PDF of the HTML's text in the cache folder; "PdfStatus" follows.
            public string SafeHTMLToPDF(string html, string filename)
            {
                var name = string.Concat((filename ?? "document").Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
                var path = PhoneBrowser.WritePdf(html, Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, name + ".pdf"));
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send("Completed", "PdfStatus"));
                return path;
            }

            // IPlatformService: Android's assets; no notch.
            public string GetResourcePath(string name) => "file:///android_asset/" + name;

            public Thickness SafeAreaInsets => new Thickness(0);

            // IAdobeAnalyticsService: recorded on the phone (Phone.Analytics).
            public void TrackAction(string action, string page, string detail) => Record("action", action, page, detail);

            public void TrackState(string state, string page, string detail) => Record("state", state, page, detail);

            void Record(string kind, params string[] values)
            {
                lock (_phone.Analytics) _phone.Analytics.Add(kind + ": " + string.Join(" | ", values));
            }

            // IFileService: files on the phone (relative paths in its data folder).
            public Task<Common.File> LoadFileAsync(string path)
                => Task.FromResult(Common.File.FromData(Full(path), System.IO.File.ReadAllBytes(Full(path))));

            public async Task SaveFileAsync(Common.File file)
            {
                var path = Full(file.FullPath);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                System.IO.File.WriteAllBytes(path, await file.GetDataAsync());
            }

            public byte[] ConvertStreamToByteArray(Stream stream)
            {
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }

            string Full(string path) => Path.IsPathRooted(path) ? path : Path.Combine(_phone.DataDirectory, path);
        }

        /// <summary>The device facts the platform head hands the app; the defaults fit this phone.</summary>
        sealed class PhoneGlobals : CommonGlobals
        {
        }
    }
}
