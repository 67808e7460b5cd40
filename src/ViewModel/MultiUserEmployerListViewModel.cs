/*
 * Lists every employer of every user returned by a multi-account HSID login as one selectable row.
 * Confirming a row builds a fresh session from that row's user. It then loads employer settings
 * and commuter link and hands off to RunLoginCommand. Rows are built in Init rather than in the
 * constructor, so the list stays empty until Init runs.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Services;

namespace EvroRa.ViewModel
{

    public class MultiUserEmployerListViewModel : AppViewModel
    {
        private ObservableCollection<MultiUserModel> _employersList;

        public ObservableCollection<MultiUserModel> EmployersList
        {
            get => _employersList;
            set => SetProperty(ref _employersList, value);
        }

        private MultiUserModel _selectedEmployerItem;

        public MultiUserModel SelectedEmployerItem
        {
            get => _selectedEmployerItem;
            set
            {
                SetProperty(ref _selectedEmployerItem, value);
            }
        }

        public RelayCommand SelectedEmployerCommand { get; private set; }

        private readonly IAccountService _accountService;
        private readonly HSIDMultiLoginDTO _users;

        protected override PageName PageName => PageName.SelectEmployer;

        /// <summary>
        /// The command is disabled for the whole call and re-enabled at the end on every path; it
        /// does nothing when no row is selected.
        /// </summary>
        private async Task SelectedEmployer()
        {
            SelectedEmployerCommand.CanRun = false;
            if (SelectedEmployerItem != null)
            {
                ShowMainLoader = true;

                // synevanBank eligibility screen
                if (await AppHelper.HandleSynevanBankEligibility(SelectedEmployerItem.User, Navigation))
                {
                    ShowMainLoader = false;
                    SelectedEmployerCommand.CanRun = true;
                    return;
                }

                // The session's selected employer is the row's employer, not the first one of the
                // user. So the same user can appear on several rows, each starting a different
                // employer.
                _accountService.CurrentUser = new SessionDTO
                {
                    Employers = SelectedEmployerItem.User.Employers,
                    SelectedEmployer = SelectedEmployerItem.Employer,
                    SessionID = SelectedEmployerItem.User.SessionId,
                    LoggedIn = true,
                    TouchIdToken = SelectedEmployerItem.User.TouchIdToken,
                    FirstName = SelectedEmployerItem.User.Employee.FirstName,
                    LastName = SelectedEmployerItem.User.Employee.LastName,
                    CardInfo = SelectedEmployerItem.User.CardInfo,
                    IsUsingHsidLogin = SelectedEmployerItem.User.IsHsidLogin?.Equals("Y") ?? false
                };

                AnalyticsHelper.Track(UserTapped.Employer, PageName);

                _accountService.EmployerSettings = await _accountService.FetchEmployerSettings();

                var determineEmployerSettings = await HandleResponseAsync(_accountService.EmployerSettings);

                if (determineEmployerSettings)
                {
                    _accountService.CommuterBenefitsLink = await _accountService.FetchCommuterBenefitsLink();

                    // The null-conditional chain means a row with no employer or no flag does not
                    // require card validation.
                    await RunLoginCommand(PageName, _accountService.CurrentUser.TouchIdToken, SelectedEmployerItem?.Employer?.RequireCardValidation?.Equals("Y") ?? false);
                    ShowMainLoader = false;
                    // Clearing the selection after success lets the list show no highlighted row
                    // when the user returns.
                    SelectedEmployerItem = null;
                }
                else
                {
                    // Rejected settings pop this page, leaving the session as it was just built.
                    await Navigation.PopAsync();
                }
            }

            SelectedEmployerCommand.CanRun = true;
        }


        public MultiUserEmployerListViewModel(IAccountService accountService, HSIDMultiLoginDTO users)
        {
            _accountService = accountService;
            _users = users;

            SelectedEmployerCommand = new RelayCommand(async () => await SelectedEmployer());

            EmployersList = new ObservableCollection<MultiUserModel>();
        }

        public override async Task Init()
        {
            await base.Init();
            // Flattens users × employers: for example, two users with 2 and 1 employers give 3
            // rows, in input order.
            foreach (var user in _users)
            {
                foreach (var employer in user.Employers)
                {
                    EmployersList.Add(new MultiUserModel { Employer = employer, User = user });
                }
            }
        }
    }
}
