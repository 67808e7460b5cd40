/*
 * Turns the result string from the HSID sign-in page into a session and routes the user onward.
 * HsidURL is what the page loads, and LoginCommand receives the returned text. A single user moves
 * straight through eligibility, session setup and employer settings to the post-login flow.
 * Several users go to a list where they pick a user and employer. It writes CurrentUser,
 * EmployerSettings and CommuterBenefitsLink on the shared account service, and the pages that
 * follow read them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class LoginViewModel : AppViewModel
    {

        protected override PageName PageName => PageName.Login;
        private bool _forceChange;

        public bool ForceChange
        {
            get => _forceChange;
            set => SetProperty(ref _forceChange, value);
        }

        private string _hsidURL;

        public string HsidURL
        {
            get => _hsidURL;
            set => SetProperty(ref _hsidURL, value);
        }

        public RelayCommand<string> LoginCommand { get; private set; }
        private readonly IAccountService _accountService;

        /// <summary>
        /// Cleans the escaped payload before parsing: every "/" is removed first, then \" becomes "
        /// and \\ becomes \. For example, the text {\"a\":1} becomes {"a":1}, which is then parsed
        /// as a list of users.
        /// </summary>
        private async Task Login(string parameter)
        {
            AnalyticsHelper.Track(UserTapped.LogIn, PageName);
            parameter = parameter.Replace("/", "");
            parameter = parameter.Replace("\\\"", "\"");
            parameter = parameter.Replace("\\\\", "\\");
            var response = JsonConvert.DeserializeObject<HSIDMultiLoginDTO>(parameter);
            // An unparseable or empty payload that gives null closes this page.
            if (response != null)
            {
                // Only exactly one user takes the direct path; any other count, including zero,
                // goes to the multi-user list.
                if (response.Count == 1)
                {
                    //synevanBank eligibility screen
                    var user = response.FirstOrDefault();
                    // If the eligibility check handles the user itself, login stops here.
                    if (await AppHelper.HandleSynevanBankEligibility(user, Navigation))
                        return;

                    // The session is built only when the status code matches; otherwise nothing
                    // further happens for this user.
                    if (user.Status != null && user.Status.WebSuccessFail.Equals("A000"))
                    {
                        _accountService.CurrentUser = new SessionDTO
                        {
                            Employers = user.Employers,
                            SelectedEmployer = user.Employers?.FirstOrDefault(),
                            SessionID = user.SessionId,
                            LoggedIn = true,
                            FirstName = user.Employee.FirstName,
                            LastName = user.Employee.LastName,
                            TouchIdToken = user.TouchIdToken,
                            CardInfo = user.CardInfo,
                            IsUsingHsidLogin = user.IsHsidLogin?.Equals("Y") ?? false
                        };

                        if (_accountService.CurrentUser.Employers.Count > 1)
                        {

                            await Navigation.PushAsync<MultiEmployerListViewModel>(new { isHsidLogin = false });
                        }
                        else
                        {
                            _accountService.EmployerSettings = await _accountService.FetchEmployerSettings();

                            var responseAsync = await HandleResponseAsync(_accountService.EmployerSettings);

                            if (!responseAsync)
                            {
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                _accountService.CommuterBenefitsLink = await _accountService.FetchCommuterBenefitsLink();

                                // The page passed is HSIDJumpPage, not Login, and card validation
                                // is taken from the first employer's "Y" flag.
                                await RunLoginCommand(PageName.HSIDJumpPage,
                                    user.TouchIdToken,
                                    user.Employers[0]?.RequireCardValidation?.Equals("Y") ?? false);
                            }
                        }
                    }
                }
                else
                {
                    await Navigation.PushAsync<MultiUserEmployerListViewModel>(new { multipleUsers = response });
                }
            }
            else
            {
                await Navigation.PopAsync();
            }
            LoginCommand.CanRun = true;
        }

        public LoginViewModel(IAccountService accountService)
        {
            _accountService = accountService;
            LoginCommand = new RelayCommand<string>(async (x) => await Login(x));
            CustomAlertIsShown = false;
            LoadHsidURL();
        }

        private void LoadHsidURL()
        {
            // The URL is posted to the main thread, so the bound property changes on the UI thread
            // even though this runs from the constructor.
            Device.BeginInvokeOnMainThread(() =>
            {
                HsidURL = AppConfig.HsidUrl;
            });
        }
    }
}
