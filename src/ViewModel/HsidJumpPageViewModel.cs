/*
 * Drives the sign-in landing page: it picks a sign-in route, shows the app version and detects
 * biometric support. The plain login path pushes the LoginViewModel page. The biometric path is a
 * chain in LoginTouchId: it checks the device, verifies the fingerprint or face, logs in with the
 * stored token, loads employer settings and then opens the dashboard. Init must finish before
 * biometric login can work, because CheckTouchIdAvailability sets IsTouchIdActive, which
 * LoginTouchId checks first. The version text is set at construction and again on each OnAppearing
 * call.
 */
using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class HsidJumpPageViewModel : AppViewModel
    {
        private string _versionNumber;

        public string VersionNumber
        {
            get => _versionNumber;
            set => SetProperty(ref _versionNumber, value);
        }

        private bool _isTouchIdActive;
        private bool _isTouchIdAvailable;

        public bool IsTouchIdActive
        {
            get => _isTouchIdActive;
            set => SetProperty(ref _isTouchIdActive, value);
        }

        public bool IsTouchIdAvailable
        {
            get => _isTouchIdAvailable;
            set => SetProperty(ref _isTouchIdAvailable, value);
        }

        /// <summary>
        /// Both fields start with the same resource string; BiometryImage is replaced with an icon
        /// once CheckTouchIdAvailability has run.
        /// </summary>
        private string _biometryText = Strings.LoginBiometrics;
        private string _biometryImage = Strings.LoginBiometrics;

        public string BiometryText
        {
            get => _biometryText;
            set => SetProperty(ref _biometryText, value);
        }

        public string BiometryImage
        {
            get => _biometryImage;
            set => SetProperty(ref _biometryImage, value);
        }

        public RelayCommand LoginCommand { get; private set; }
        public RelayCommand BiometryLoginCommand { get; private set; }
        public RelayCommand PrivacyPolicyCommand { get; private set; }
        public RelayCommand TermsOfUseCommand { get; private set; }
        public RelayCommand ShowEnvironmentInformationCommand { get; }
        private readonly IAccountService _accountService;
        private readonly IAdobeAnalyticsService _adobeAnalyticsService;

        /// <summary>
        /// The command is disabled while the push is awaited, so repeated taps during navigation do
        /// not stack several login pages.
        /// </summary>
        private async Task Login()
        {
            _adobeAnalyticsService.TrackAction("Clicked", "Button", "Login");
            LoginCommand.CanRun = false;
            await Navigation?.PushAsync<LoginViewModel>();
            LoginCommand.CanRun = true;
        }

        /// <summary>
        /// Privacy policy and terms of use share one pattern: disable their own command, record the
        /// tap and re-enable it once the push completes.
        /// </summary>
        private async Task OpenPrivacyPolicy()
        {
            PrivacyPolicyCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Feedback, PageName);
            await Navigation.PushAsync<PrivacyStatementViewModel>();
            PrivacyPolicyCommand.CanRun = true;
        }

        private async Task OpenTermsOfUse()
        {
            TermsOfUseCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Feedback, PageName);
            await Navigation.PushAsync<TermsOfUseViewModel>();
            TermsOfUseCommand.CanRun = true;
        }

        protected override PageName PageName => PageName.HSIDJumpPage;
        private AuthenticationType BiometryType { get; set; }

        public HsidJumpPageViewModel(IAccountService accountService, IAdobeAnalyticsService adobeAnalyticsService)
        {
            _accountService = accountService;
            _adobeAnalyticsService = adobeAnalyticsService;

            LoginCommand = new RelayCommand(async () => await Login());

            BiometryLoginCommand = new RelayCommand(async () => await LoginTouchId());
            PrivacyPolicyCommand = new RelayCommand(async () => await OpenPrivacyPolicy());
            TermsOfUseCommand = new RelayCommand(async () => await OpenTermsOfUse());

            // With None, the image check in CheckTouchIdAvailability falls back to the generic
            // biometric icon until a real authentication type is read.
            BiometryType = AuthenticationType.None;
            UpdateVersionAndEnvironment();

            ShowEnvironmentInformationCommand = new RelayCommand(async () => await OnShowEnvironmentInformationCommand());
        }

        /// <summary>
        /// Hidden gesture: the counter is never reset except on reaching the threshold, so taps 1
        /// to 6 do nothing and the 7th opens the environment page and starts the count again from
        /// 0.
        /// </summary>
        private const int NUMBER_OF_TAPS = 7;
        private int numberOfTapsMade = 0;

        private async Task OnShowEnvironmentInformationCommand()
        {
            numberOfTapsMade++;
            if (numberOfTapsMade >= NUMBER_OF_TAPS)
            {
                numberOfTapsMade = 0;
                await Navigation.PushAsync<EnvironmentChangePageViewModel>();
            }
        }

        public override async void OnRevisit(bool modal, bool fromModal)
        {
            base.OnRevisit(modal, fromModal);
        }

        public override async Task Init()
        {
            // The count is captured once, before the loop, because each Remove shrinks
            // NavigationStack.
            var navigationStack = Navigation.NavigationStack;
            var navigationCount = navigationStack.Count;

            // Removes all backstacks to the HSID page.
            if (navigationCount >= 2)
            {
                // Removes the bottom entry count minus one times, leaving only the top page. For
                // example, a stack of 4 loses three pages and keeps 1; a stack of 0 or 1 is left
                // untouched.
                for (int i = 0; i < navigationCount - 1; i++)
                {
                    Navigation.Remove(Navigation.NavigationStack[0]);
                }
            }
            _adobeAnalyticsService.TrackState("Initialized", "Page", "HsidJumpPageView");
            await CheckTouchIdAvailability();
        }

        private async Task CheckTouchIdAvailability()
        {
            // Availability is queried once and reused for both flags, so they always agree on
            // device support.
            var result = await CrossFingerprint.Current.GetAvailabilityAsync();
            IsTouchIdAvailable = result == FingerprintAvailability.Available;
            // Active needs both a stored token and working hardware; a device that supports
            // biometrics but has no saved token is available but not active.
            IsTouchIdActive = !string.IsNullOrEmpty(AppHelper.GetTouchIdToken()) && result == FingerprintAvailability.Available;

            if (IsTouchIdAvailable)
            {
                // BiometryType is only assigned here, so when biometrics are unavailable it keeps
                // its earlier value (None from the constructor).
                BiometryType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
            }

            BiometryImage = BiometryType == AuthenticationType.Face ? Images.FaceIcon : Images.BiometricIcon;
        }

        /// <summary>
        /// Does nothing unless biometrics are active and Dialogs.IsForeground is true.
        /// </summary>
        public async Task LoginTouchId()
        {
            if (!IsTouchIdActive || !Dialogs.IsForeground)
            {
                return;
            }

            // Availability is checked again at tap time, because it can change after Init ran.
            var result = await CrossFingerprint.Current.GetAvailabilityAsync();

            if (result != FingerprintAvailability.Available)
            {
                return;
            }

            var message = Strings.LoginWithBiometricsID;

            var request = new AuthenticationRequestConfiguration("Login", message);
            var touchResult = await CrossFingerprint.Current.AuthenticateAsync(request);

            // A null result is treated like a failed match: the failure is tracked and nothing
            // else happens.
            if (touchResult?.Authenticated != true)
            {
                AnalyticsHelper.Track(SystemAction.LoginTouchIdFailed, PageName);
                return;
            }

            ShowMainLoader = true;

            // Logs in with the saved biometric token instead of credentials.
            var response = await _accountService.Login(new LoginCommand
            {
                optionalToken = AppHelper.GetTouchIdToken(),
                device = Keys.PlatformDevice,
            });

            var data = await HandleLoginResponseAsync(response);

            // If the token login is rejected, the user is sent to the normal login page as a
            // fallback.
            if (!data)
            {
                await Login();
                ShowMainLoader = false;
                return;
            }

            AnalyticsHelper.Track(SystemAction.LoginTouchIdSucceeded, PageName);

            _accountService.CurrentUser = response;

            // A user with several employers must choose one first; employer settings are then
            // fetched on the selection page.
            if (_accountService.CurrentUser.Employers.Count > 1)
            {
                await Navigation.PushAsync<MultiEmployerListViewModel>(new { LoginRequest = new LoginCommand(), isTouchId = false, isSecure = true, isHsidLogin = false });
                return;
            }

            var employeeSettings = await _accountService.FetchEmployerSettings();

            _accountService.EmployerSettings = employeeSettings;

            var responseAsync = await HandleResponseAsync(_accountService.EmployerSettings);

            // If the employer settings response is not accepted, the loader is hidden and this
            // page is popped.
            if (!responseAsync)
            {
                ShowMainLoader = false;
                await Navigation.PopAsync();
                return;
            }

            _accountService.CommuterBenefitsLink = await _accountService.FetchCommuterBenefitsLink();

            // For the PayAnyone experience the tutorial flag is saved as finished, so the tutorial
            // does not show.
            if (employeeSettings.EmployerExperience == EmployerExperience.PayAnyone && !SettingsHelper.GetSettingsBoolean("FinishedTutorial"))
            {
                SettingsHelper.SaveSettings("FinishedTutorial", true);
            }

            // The second argument is true on every platform except Android.
            await Navigation.PushAsync<DashboardViewModel>(new { previousPage = PageName }, Device.RuntimePlatform != Device.Android);
        }

        public void OnAppearing()
        {
            UpdateVersionAndEnvironment();
        }

        private void UpdateVersionAndEnvironment()
        {
            // The production format is the version label plus the app version. Other environments
            // append the build string and the environment name, as in "<label> <version> Build:
            // <build> (<environment>)".
            VersionNumber = $"{Strings.Version} {Globals.AppVersion}";
            if (AppConfig.Environment != AppEnvironment.Production)
            {
                var currentBuild = AppInfo.BuildString;
                VersionNumber = $"{Strings.Version} {Globals.AppVersion} Build: {currentBuild} ({AppConfig.Environment})";
            }
        }
    }
}
