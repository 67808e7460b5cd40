/*
 * Boots the Xamarin.Forms app. The constructor applies the theme and then, outside the designer,
 * checks Touch ID, sets up an encrypted Akavache blob cache, scales point sizes on iOS tablets,
 * applies localization and dialog button texts, and installs the navigation page as the root.
 * Static jailbreak fields feed GetJailBreakAlertMessage, which turns them into an alert string.
 * Lifecycle overrides start App Center on start and blank the clipboard on sleep, and app links
 * open the URI and then push a login page.
 */
using System;
using System.Collections.Generic;
using EvroRa.Common;
using EvroRa.Controls.Extended;
using EvroRa.Dependencies;
using EvroRa.Pages;
using EvroRa.Services;
using EvroRa.Themes;
using Xamarin.Forms;
using Akavache;
using EvroRa.Providers;
using EvroRa.Helpers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;

namespace EvroRa
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            ThemeManager.ChangeTheme("Default");

            // In the designer, only design-time globals are set and the rest of startup is
            // skipped, so no cache, localization or navigation exists there.
            if (DesignMode.IsDesignModeEnabled)
            {
                Globals.SetGlobals(new DesignTimeGlobals());
                return;
            }

            AppHelper.ValidateTouchId();

            // Names the Akavache store and registers the password-protected provider with Splat as
            // the IEncryptionProvider; the factory lambda returns the same captured instance on
            // every resolve.
            BlobCache.ApplicationName = "documentsDataBase";
            IPasswordProtectedEncryptionProvider providerInstance = new PasswordProtectedEncryptionProvider();
            providerInstance.SetPassword("YOUR_CACHE_ENCRYPTION_PASSWORD");
            Splat.Locator.CurrentMutable.Register(() => providerInstance, typeof(IEncryptionProvider));

            // Only iOS tablets get the 1.25 multiplier; every other device keeps the existing
            // value.
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                PointSize.Multiplier = 1.25;
            }

            // Localization runs before InitDialogs because the dialog defaults read the Strings
            // resources, which pick their language from Strings.Culture.
            InitLocalization();
            InitDialogs();

            var navigationService = Resolver.Get<INavigationService>();
            // The cast requires the resolved service to be the concrete NavigationService; its
            // NavigationPage becomes the root, with black bar text on a white bar.
            MainPage = ((NavigationService)navigationService).NavigationPage;
            MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.Black);
            MainPage.SetValue(NavigationPage.BarBackgroundColorProperty, Color.White);

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                // If the thrown object is not an Exception, the 'as' cast yields null and null is
                // passed to TrackError.
                var exception = args.ExceptionObject as Exception;
                Crashes.TrackError(exception);
            };
        }

        private void InitLocalization()
        {
            // The platform's current culture is applied both to the resource strings and back to
            // the platform locale.
            var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            EvroRa.Resources.Strings.Culture = culture;

            DependencyService.Get<ILocalize>().SetLocale(culture);
        }

        private void InitDialogs()
        {
            Acr.UserDialogs.ActionSheetConfig.DefaultCancelText  = EvroRa.Resources.Strings.CancelMinus;
            Acr.UserDialogs.AlertConfig.DefaultOkText = EvroRa.Resources.Strings.Ok;
            Acr.UserDialogs.ConfirmConfig.DefaultOkText = EvroRa.Resources.Strings.Ok;
            Acr.UserDialogs.ConfirmConfig.DefaultCancelText = EvroRa.Resources.Strings.CancelMinus;
            Acr.UserDialogs.DatePromptConfig.DefaultOkText = EvroRa.Resources.Strings.Ok;
            Acr.UserDialogs.DatePromptConfig.DefaultCancelText = EvroRa.Resources.Strings.CancelMinus;
            Acr.UserDialogs.LoginConfig.DefaultOkText = EvroRa.Resources.Strings.Ok;
            Acr.UserDialogs.LoginConfig.DefaultCancelText = EvroRa.Resources.Strings.CancelMinus;
            Acr.UserDialogs.ProgressDialogConfig.DefaultCancelText = EvroRa.Resources.Strings.CancelMinus;
            Acr.UserDialogs.PromptConfig.DefaultOkText = EvroRa.Resources.Strings.Ok;
            Acr.UserDialogs.PromptConfig.DefaultCancelText = EvroRa.Resources.Strings.CancelMinus;
            Acr.UserDialogs.TimePromptConfig.DefaultOkText = EvroRa.Resources.Strings.Ok;
            Acr.UserDialogs.TimePromptConfig.DefaultCancelText = EvroRa.Resources.Strings.CancelMinus;
        }

        public static bool IsJailBroken;
        public static IEnumerable<string> JailBreakViolations;
        public static bool JailbreakSimulatorMode;
        public static bool UnsupportedAndroidVersion;

        /// <summary>
        /// Returns null when the device is not flagged or no violation list exists; otherwise it
        /// returns the violations joined with ", ", so A and B give "A, B".
        /// </summary>
        public static string GetJailBreakAlertMessage()
        {
            if(!IsJailBroken || JailBreakViolations == null)
                return null;

            ObservableCollection<string> violations = new ObservableCollection<string>();

            // Ignore Jailbreak detections if we are in simulator mode
            if (JailbreakSimulatorMode)
            {
                foreach (var violation in JailBreakViolations.ToObservableCollection())
                {
                    // In simulator mode these two codes are dropped. If they were the only
                    // violations, the count check below returns null, so no alert is shown.
                    if (!violation.Equals("SHOULD_NOT_HAVE_BUILD_TAG_TESTKERNEL") && !violation.Equals("FILE_SU_SHOULD_NOT_BE_PRESENT"))
                    {
                        violations.Add(violation);
                    }
                }

                if(violations.Count == 0)
                    return null;
            }
            else
            {
                violations = JailBreakViolations.ToObservableCollection();
            }

            string violationsAsString = string.Join(", ", violations);

            return violationsAsString;
        }

        protected override void OnStart()
        {
            base.OnStart();
        
            InitAppCenter();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Blanks the clipboard each time the app goes to the background; the task is started
            // without being awaited.
            ClearClipBoard();
        }

        private async Task ClearClipBoard()
        {
            await Clipboard.SetTextAsync("");
        }

        protected override void OnResume()
        {
            base.OnResume();
            
        }

        void InitAppCenter()
        {
            // Builds the per-platform App Center secret string from AppConfig IDs and enables
            // Analytics and Crashes, which the unhandled-exception handler reports through.
            AppCenter.Start("ios=" + AppConfig.GetAppCenterId("iOS") + ";android=" + AppConfig.GetAppCenterId("Android"),
                              typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
        }

        public static readonly string EmailTo = "AppFeedBack@feedback.example";
        /// <summary>
        /// Hands the URI to the OS launcher first, then creates LoginPage by reflection and pushes
        /// it. Type.GetType with a bare name searches only the calling assembly and mscorlib, so a
        /// null type makes Activator throw.
        /// </summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            
            await Launcher.TryOpenAsync(uri);
            object nextPage = Activator.CreateInstance(Type.GetType("EvroRa.Pages.LoginPage"));
            await MainPage.Navigation.PushAsync(nextPage as Page);
            base.OnAppLinkRequestReceived(uri);
        }

        /// <summary>
        /// Empty globals installed only when design mode is enabled.
        /// </summary>
        class DesignTimeGlobals : CommonGlobals
        {
            public DesignTimeGlobals()
            {
            }
        }
    }
}
