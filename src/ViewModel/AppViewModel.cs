/*
 * Provides the shared base for the app's page view models: injected navigation, back and logout
 * commands, a loading overlay, alert dialogs and routing after login. Server responses pass
 * through HandleResponseAsync, which maps status codes to alerts, analytics events, logout or an
 * app store redirect, and tells the caller whether to continue. Logout clears cookies and idle
 * state and calls the account service; LogoutRedirect then pushes the jump page and strips the
 * rest of the stack. Each instance listens for connectivity changes from construction until OnPop
 * or OnRemove. Dialogs hide the loader first and publish their cancellation source through Keys,
 * so other code can close an open dialog.
 */
using System;
using EvroRa.Services;
using EvroRa.Services.Interface;
using EvroRa.Views;
using EvroRa.Common;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Dependencies;
using Plugin.Fingerprint;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using System.Threading;
using System.Collections.Generic;
using EvroRa.Logging;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using EvroRa.ViewModel.Shared;
using EvroRa.ViewModel.Accounts;
using Akavache;
using System.Reactive.Linq;

namespace EvroRa.ViewModel
{
    public abstract class AppViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for ShowMainLoader; the setter also drives the loading overlay, so write
        /// through the property rather than this field.
        /// </summary>
        private bool _showMainLoader;
        private string _customAlertMessage;
        private bool _customAlertIsShown;

        /// <summary>
        /// Filled by Unity property injection after construction, so it is still unset inside the
        /// constructor and must not be used there.
        /// </summary>
        [Unity.Dependency]
        public INavigationService Navigation { get; set; }

        [Unity.Dependency]
        public IPage Page { get; set; }

        protected AppViewModel()
        {
            // Both commands wrap private async work; each one clears its own CanRun while running,
            // so a second tap cannot start a parallel run.
            BackCommand = new RelayCommand(async () =>
            {
                await Back();
            }, true);

            LogoutCommand = new RelayCommand(async () =>
            {
                await Logout();
            }, true);

            // The subscription is removed in OnPop and OnRemove; a view model that is never popped
            // or removed keeps receiving events.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// The handler is attached in the constructor and detached when the page is popped or
        /// removed, so every live view model instance shows its own snackbar for each change.
        /// Failures are only logged because an
        /// async void handler has no caller to report to.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            try
            {
                var options = new SnackBarOptions
                {
                    MessageOptions = {
                    Foreground = Xamarin.Forms.Color.White,
                },
                    CornerRadius = 3,
                    Duration = TimeSpan.FromSeconds(4),
                    BackgroundColor = Colors.SynevanFontColorLightGrey
                };
                // Any state other than full Internet access counts as offline, including
                // local-only or constrained access; the offline snackbar stays 4 seconds and the
                // online one 2 seconds.
                if (e.NetworkAccess != NetworkAccess.Internet)
                {
                    options.MessageOptions.Message = Strings.OfflineMessage;
                }
                else
                {
                    options.MessageOptions.Message = Strings.OnlineMessage;
                    options.Duration = TimeSpan.FromSeconds(2);
                }

                // Shown on the application's current main page, so the snackbar appears whichever
                // page owns this view model.
                await VisualElementExtension.DisplaySnackBarAsync(Xamarin.Forms.Application.Current.MainPage,
                    options);
            }
            catch (System.Exception ex)
            {
                LogFactory.Get(this).Error("Error showing connectivity change " + ex.Message);
            }
        }

        public RelayCommand LogoutCommand { get; private set; }
        public RelayCommand BackCommand { get; private set; }

        public ICommand ClickCommand
        {
            get
            {
                // A new Command is built on each read of the property; the URL must be absolute
                // for the Uri constructor, and nothing opens when no app can handle it.
                return new Command<string>(async (url) =>
                {
                    Uri uri = new Uri(url);
                    var canOpen = await Launcher.CanOpenAsync(uri);
                    if (canOpen)
                        await Launcher.OpenAsync(uri);
                });
            }
        }

        private async Task Back()
        {
            // Blocks repeated back taps until the pop finishes, then re-enables the command.
            BackCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Back, PageName);
            await Navigation?.PopAsync();
            BackCommand.CanRun = true;
        }

		public bool ShowMainLoader
		{
			get { return _showMainLoader; }
			set
			{
				// SetProperty's result is ignored, so setting true twice calls ShowLoading twice;
				// dialog failures are swallowed so that changing this flag never throws.
				SetProperty(ref _showMainLoader, value);

                if(_showMainLoader)
                {
                    try
                    {
                        Dialogs.ShowLoading();
                    }
                    catch(Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        Dialogs.HideLoading();
                    }
                    catch (Exception)
                    {
                    }
                }
			}
		}

        public string CustomAlertMessage
        {
            get { return _customAlertMessage; }
            set
            {
                SetProperty(ref _customAlertMessage, value);
            }
        }

        public bool CustomAlertIsShown
        {
            get { return _customAlertIsShown; }
            set
            {
                SetProperty(ref _customAlertIsShown, value);
            }
        }

        /// <summary>
        /// Each page supplies its own name; it is used for analytics and as the origin passed to
        /// the dashboard.
        /// </summary>
        protected abstract PageName PageName { get; }

        public override void OnPush(bool modal)
        {
            base.OnPush(modal);
        }

        public override void OnRevisit(bool modal, bool fromModal)
        {
            base.OnRevisit(modal, fromModal);
        }

        public override void OnPop(bool modal)
        {
            // Detaching here stops popped pages from still showing snackbars.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            base.OnPop(modal);
        }

        public override async void OnRemove(bool modal)
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            base.OnRemove(modal);
        }

        public async Task CheckIfTutorialIsFinished()
        {
            var shouldAnimate = true;

            // Android pushes without animation; every other platform animates.
            if (Device.RuntimePlatform == Device.Android)
            {
                shouldAnimate = false;
            }

            // The "FinishedTutorial" setting chooses between the dashboard and the tutorial as the
            // next page.
            var tutorialIsFinished = SettingsHelper.GetSettingsBoolean("FinishedTutorial");

            if (tutorialIsFinished)
            {
                await Navigation.PushAsync<DashboardViewModel>(new EasilyTrackedPageDto<PageName>(PageName), shouldAnimate);
            }
            else
            {
                await Navigation.PushAsync<TutorialViewModel>(new TutorialDto(), shouldAnimate);
            }
        }

        public async Task<bool> HandleResponseAsync(BaseDto response)
        {
            // The loader is hidden before any branch, so every caller gets the overlay dismissed
            // even on success.
            ShowMainLoader = false;

            // An empty error message means success whatever the status codes are, so the switches
            // below run only when a message exists.
            if (string.IsNullOrEmpty(response.ErrorMessage))
            {
                return true;
            }

            // The biometric codes are checked on ErrorStatus first and take priority over Status.
            switch (response.ErrorStatus)
            {
                case "H003":
                    await DisplayAlert(Strings.Failed, Strings.BiometricsH003ErrorMessage, Strings.Ok, new CancellationTokenSource());
                    return false;

                case "H002":
                    await DisplayAlert(Strings.Failed, Strings.BiometricsH002ErrorMessage, Strings.Ok, new CancellationTokenSource());
                    return false;

                case "H001":
                    await DisplayAlert(Strings.Failed, Strings.BiometricsH001ErrorMessage, Strings.Ok, new CancellationTokenSource());
                    return false;
            }

            // All cases that reach the end return false; only A001 and an empty error message
            // return true. P001 and M001 return false silently, without any alert.
            switch (response.Status)
            {
                case "A001":
                    return true;

                case "P001":
                case "M001":
                    break;

                // Session expiry shows an alert, records the logout reason and then logs out,
                // which navigates away from this page.
                case "S001":

                    await DisplayAlert(Strings.Failed, Strings.SessionExpiredMessage, Strings.Ok,new CancellationTokenSource());
                    AnalyticsHelper.Track(SystemAction.LoggedOut, PageName, Reason.SessionExpired);
                    await Logout();
                    break;

                case "R002":
                    await DisplayAlert(Strings.Failed, response.Status + " - " + response.ErrorMessage, Strings.Ok,new CancellationTokenSource());

                    // The full response is sent as JSON to App Center; RunSafe keeps tracking
                    // failures from affecting the return value.
                    await RunSafe.SafeInvoke(() =>
                    {
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("R002", new Dictionary<string, string>
                        {
                            {"response", response.ToJson()}
                        });

                        return Task.CompletedTask;
                    });

                    return false;

                case "E001":
                    // Shows ErrorLegalText rather than ErrorMessage, titled with the status, e.g.
                    // "Error E001" if Strings.Error is "Error".
                    await DisplayAlert($"{Strings.Error} {response.Status}", response.ErrorLegalText, Strings.Ok,new CancellationTokenSource());
                    break;
                default:
                    string title = response.ErrorMessage;

                    bool isOutOfDate = false;

                    // The wrong-user message is compared exactly and gets the login error title;
                    // otherwise the error text itself becomes the alert body, with an empty title.
                    if (response.ErrorMessage == Strings.WrongUserID)
                    {
                        title = Strings.LoginError;
                        AnalyticsHelper.Track(SystemAction.InvalidLogin, PageName);
                    }
                    else if (response.ErrorMessage.Contains("out of date"))
                    {
                        isOutOfDate = true;
                    }

                    await DisplayAlert(String.Empty, title, Strings.Ok,new CancellationTokenSource());

                    if (isOutOfDate)
                    {
                        // The store opens only after the member closes the alert.
                        await Launcher.OpenAsync(new Uri(AppConfig.AppStoreUrl));
                    }
                     
                    break;
            }

            return false;
        }

        public async Task<bool> HandleLoginResponseAsync(BaseDto response)
        {
            // A login error code short-circuits to false without calling HandleResponseAsync, so
            // no alert is shown and the loader stays as it was.
            return !Constants.LoginErrorCode.Equals(response.ErrorStatus) && await HandleResponseAsync(response);
        }

        public async Task<bool> HandleServiceResponseAsync(string status, string error)
        {
            // One code fills both status fields, so e.g. ("S001", "x") takes the session-expiry
            // path and ("H001", "x") the biometric alert; the error also serves as the legal text
            // for E001. A null or empty error returns true.
            var response = new BaseDto { ErrorStatus = status, Status = status, ErrorMessage = error, ErrorLegalText = error };
            return await HandleResponseAsync(response);
        }

        public async Task Logout()
        {
            LogoutCommand.CanRun = false;
            
            //Clear cookie to make sure we are logged out.
            var webViewService = Resolver.Get<IWebViewService>();
            // Cookies are cleared before the server logout.
            webViewService.ClearCookies();

            // Tells idle-timer subscribers to stop and stores the same state for later reads.
            MessagingCenter.Send<object, bool>(this, "Idle", false);
            SettingsHelper.SaveSettings("Idle", false);

            IAccountService accountService = Resolver.Get<IAccountService>();
            await accountService.MobileLogout();

            await LogoutRedirect();

            LogoutCommand.CanRun = true;
        }

        public async Task LogoutRedirect()
        {
            // The jump page is pushed first so a page is on top before this one and all lower
            // pages are removed.
            await Navigation.PushAsync<HsidJumpPageViewModel>();

            Navigation.Remove(this);
            ClearNavigationRoot();

            // Reset after navigation so idle tracking stays off until it is started again.
            Keys.IsRunningIdle = false;
        }


        public async Task WaitAnimation()
        {
            await Task.Delay(100);
        }

        public async Task DisplayAlert(string title, string message, string ok, CancellationTokenSource tokenSource)
        {
            ShowMainLoader = false;

            try
            {
                // Publishing the source through Keys lets other code, such as a timer, cancel this
                // dialog.
                Keys.timerCancellationTokenSource = tokenSource;
                await Dialogs.AlertAsync(message, title, ok, tokenSource.Token);
			}
            catch (Exception ex)
            {
                // Any failure, including cancellation, is logged and swallowed, so the caller
                // continues as if the alert had been closed.
                _log.Error(ex);
            }
        }

		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel, CancellationTokenSource tokenSource)
        {
            ShowMainLoader = false;

            try
            {
                Keys.timerCancellationTokenSource = tokenSource;
                // Only TaskCanceledException is handled; cancellation counts as declining and
                // returns false.
                var result = await Dialogs.ConfirmAsync(message, title, accept, cancel, tokenSource.Token);
                return result;
			}
            catch (TaskCanceledException ex)
            {
                _log.Debug(ex);
                return false;
            }
		}

        /// <summary>
        /// Alert with one button, which no one else can cancel.
        /// </summary>
        public Task DisplayAlert(string title, string message, string ok)
        {
            return DisplayAlert(title, message, ok, new CancellationTokenSource());
        }

        /// <summary>
        /// Confirm dialog, which no one else can cancel; true when the member accepts.
        /// </summary>
        public Task<bool> DisplayAlert(string title = null, string message = null, string acceptText = null, string cancelText = null)
        {
            return DisplayAlert(title, message, acceptText, cancelText, new CancellationTokenSource());
        }

        async Task NavigateToDashboard(PageName previousPage)
        {
            // Tracking happens after navigation, recording Home with the page the user came from.
            await CheckIfTutorialIsFinished();
            AnalyticsHelper.Track(PageName.Home, previousPage);
        }

        private async Task HandleTouchId(string touchIdToken, PageName previousPage)
        {
            // No stored token yet means biometrics are not set up, so the setup page is shown with
            // the new token, or an empty string when it is null.
            if (string.IsNullOrWhiteSpace(AppHelper.GetTouchIdToken()))
            {
                await Navigation.PushAsync<TouchIdViewModel>(new ValueDto<string>(touchIdToken ?? ""));
                AnalyticsHelper.Track(PageName.TouchId, previousPage);
            }
            else
            {
                // When a token already exists it is replaced by the new one and the user goes
                // straight on.
                await AppHelper.SaveTouchId(touchIdToken);
                await NavigateToDashboard(previousPage);
            }
        }

        public async Task RunLoginCommand(PageName previousPage = PageName.Login, string touchIdToken = "", bool cardValid = false)
        {
            // A card needing validation leaves this page on the stack; every other path removes it
            // after navigating.
            if (cardValid == false)
            {
                // Biometrics lead to the touch ID flow only for users on HSID login; all others go
                // to the dashboard or tutorial.
                bool isBiometricsAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);

                if (isBiometricsAvailable && IsUserUsingHsidLogin())
                {
                    await HandleTouchId(touchIdToken, previousPage);
                }
                else
                {
                    await NavigateToDashboard(previousPage);
                }

                // Removing the login page stops back navigation from returning to it.
                Navigation.Remove(this);
            }
            else
            {
                await Navigation.PushAsync<CardValidationViewModel>();
                AnalyticsHelper.Track(PageName.CardValidation, previousPage);
            }
        }

        public void ShowError(string errorMessage)
        {
            var time = 2000;

            // The alert runs on a started task, so this overload returns at once and the caller
            // does not wait for the dialog.
            Task t = new Task(async () => {
                await this.ShowError(errorMessage, time);
            });
            t.Start();
        }

        public async Task ShowError(string errorMessage, int timeInMillis)
        {
            string errorText = "";

            // A null or whitespace message becomes an empty alert body.
            if(string.IsNullOrWhiteSpace(errorMessage)==false)
            {
                errorText = errorMessage;
            }

            await DisplayAlert(null, errorText, Strings.Ok, new CancellationTokenSource());
    
        }

        public void ClearNavigationRoot()
        {
            if (Navigation.NavigationStack != null)
            {
                // Every page below the top one is removed; NavigationStack is a copy.
                var stack = Navigation.NavigationStack;
                // Stops before the last index, e.g. a stack of Login, Home and Jump removes Login
                // and Home and keeps Jump.
                for (var i = 0; i < stack.Count - 1; i++)
                {
                    Navigation.Remove(stack[i]);
                }
            }
        }

        public string handleTextForADA(string text)
        {
            var dict = new Dictionary<string, string>
            {
                { "N/A", Strings.NotAvailable },
                { "Not Available", Strings.NotAvailable },
            };

            // Keys are applied in insertion order, so "N/A" is replaced before "Not Available";
            // e.g. "Fee: N/A" becomes "Fee: " plus Strings.NotAvailable. text must not be null.
            foreach (var pair in dict)
            {
                if (text.Contains(pair.Key))
                {
                    text = text.Replace(pair.Key, pair.Value);
                }
            }

            return text;
        }

        async Task<bool> ShowBiometryPage()
        {
            bool biometricsStatus = false;

            IAccountService accountService = Resolver.Get<IAccountService>();
            // The cache key is "LastName, FirstName", so two users with the same name share one
            // entry.
            string currentUser = accountService.CurrentUser.LastName + ", "
                + accountService.CurrentUser.FirstName;

            try
            {
                biometricsStatus = await Akavache.BlobCache.Secure.GetObject<bool>(currentUser);

            }
            catch(System.Collections.Generic.KeyNotFoundException e)
            {
                // A missing entry leaves the result false.
                _log.Debug(e);
                // Ignore error, there is no saved setting for this
		    }
		    catch (Exception e)
            {
                _log.Error(e);
            }

            // The flag is reset to false after each read, so a stored true is returned once and
            // the next call returns false.
            await Akavache.BlobCache.Secure.InsertObject(currentUser, false);

            return biometricsStatus;
		}

        protected async Task GoToPayClaim(bool isPaySelf, PageName currentPage)
        {
            IClaimService claimService = Resolver.Get<IClaimService>();

            // With no eligible account list nothing is pushed or tracked; a non-empty list goes to
            // the account chooser and an empty one to the direct pay page.
            if (claimService.ClaimDetails.EligibleAccounts != null)
            {
                if (claimService.ClaimDetails.EligibleAccounts.Count > 0)
                {
                    await Navigation.PushAsync<PayAccountsClaimViewModel>(new DestinationDto<bool>(isPaySelf));
                }
                else
                {
                    await Navigation.PushAsync<PayClaimViewModel>(new DestinationDto<bool>(isPaySelf));
                }

                AnalyticsHelper.Track(PageName.PayClaim, currentPage);
            }
        }

        bool IsUserUsingHsidLogin()
        {
            IAccountService accountService = Resolver.Get<IAccountService>();
            // Returns false when the service, the current user or the flag is missing.
            return accountService?.CurrentUser?.IsUsingHsidLogin ?? false;
        }

    }
}
