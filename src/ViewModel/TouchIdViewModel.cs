/*
 * Settles what happens to the biometric token handed in at construction. Accepting stores it on
 * the device if biometric hardware is available; otherwise it shows an error. Declining disables
 * biometrics locally and asks the server to delete the token. Each command is disabled while it
 * runs, and both hand off to CheckIfTutorialIsFinished.
 */
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Helpers;
using EvroRa.Services;
using EvroRa.Resources;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Offers biometric sign-in after login; both choices lead on to the dashboard, through the
    /// tutorial until it is finished.
    /// </summary>
    public class TouchIdViewModel : AppViewModel
    {
        protected override PageName PageName => PageName.TouchId;
        public RelayCommand CancelCommand { get; private set; }
        private readonly IAccountService accountService;
        private readonly string _touchIdToken;

        private async Task Cancel()
        {
            CancelCommand.CanRun = false;
            // The token the server issued at this sign-in is declined: deleted on the server too.
            AppHelper.DisableTouchId();
            // The local disable comes before the server call, so biometrics stay off on the device
            // even if that call fails.
            await accountService.DeleteTouchIdToken(_touchIdToken);

            await CheckIfTutorialIsFinished();
            AnalyticsHelper.Track(UserTapped.CancelTouchId, PageName);
            CancelCommand.CanRun = true;
        }
        public RelayCommand AcceptCommand { get; private set; }

        private async Task Accept()
        {
            AcceptCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.AcceptTouchId, PageName);
            // Availability is checked at the moment of acceptance; without it, the token would be
            // saved on a device that cannot use it.
            var result = await CrossFingerprint.Current.GetAvailabilityAsync();

            if (result == FingerprintAvailability.Available)
            {
                await AppHelper.SaveTouchId(_touchIdToken);
            }
            else
            {
                // When hardware is unavailable the token is not saved, and after the alert the
                // flow goes on as usual.
                await DisplayAlert(Strings.ServiceError, Strings.BiometricSetupFailed, Strings.Ok, new CancellationTokenSource());
            }

            await CheckIfTutorialIsFinished();
            AcceptCommand.CanRun = true;
        }

        public TouchIdViewModel(IAccountService accountService, string touchIdToken)
        {
            this.accountService = accountService;
            _touchIdToken = touchIdToken;
            AcceptCommand = new RelayCommand(async () => await Accept());
            CancelCommand = new RelayCommand(async () => await Cancel());
        }
    }
}
