/*
 * Lets a signed-in user with several employers pick one, then finishes login for that employer.
 * The list comes from CurrentUser.Employers when the page is built, and is left null if no user is
 * set. Choosing an item runs SelectedEmployerCommand. That command stores the choice on the
 * session, fetches employer settings and commuter link, and then passes the session's biometric
 * token to RunLoginCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Services;

namespace EvroRa.ViewModel
{
    public class MultiEmployerListViewModel : AppViewModel
    {
        private ObservableCollection<EmployerDTO> _employersList;

        public ObservableCollection<EmployerDTO> EmployersList
        {
            get => _employersList;
            set => SetProperty(ref _employersList, value);
        }

        private EmployerDTO _selectedEmployerItem;

        public EmployerDTO SelectedEmployerItem
        {
            get => _selectedEmployerItem;
            // Selection triggers the command directly, and only while it can run, so a selection
            // made during a login in progress is ignored.
            set
            {
                SetProperty(ref _selectedEmployerItem, value);
                if (_selectedEmployerItem != null && SelectedEmployerCommand.CanRun)
                {
                    SelectedEmployerCommand.Execute(_selectedEmployerItem);
                    // The backing field is cleared right after the command starts, without going
                    // through SetProperty.
                    _selectedEmployerItem = null;
                }
            }
        }

        public RelayCommand<EmployerDTO> SelectedEmployerCommand { get; private set; }
        private readonly IAccountService _accountService;
        private readonly bool _isTouchId;

        protected override PageName PageName => PageName.SelectEmployer;

        private async Task SelectedEmployer(EmployerDTO selectedEmployer)
        {
            // The command is disabled first, so the selection setter will not start a second login
            // at the same time.
            SelectedEmployerCommand.CanRun = false;
            ShowMainLoader = true;
            AnalyticsHelper.Track(UserTapped.Employer, PageName);

            // The choice has to be on the session before the fetch, because the settings request
            // follows the session's selected employer.
            _accountService.CurrentUser.SelectedEmployer = selectedEmployer;
            _accountService.EmployerSettings = await _accountService.FetchEmployerSettings();

            var determineEmployerSettings = await HandleResponseAsync(_accountService.EmployerSettings);

            if (determineEmployerSettings)
            {
                _accountService.CommuterBenefitsLink = await _accountService.FetchCommuterBenefitsLink();

                // Card validation is needed only when the employer's flag is exactly "Y".
                await RunLoginCommand(PageName, _accountService.CurrentUser.TouchIdToken, selectedEmployer.RequireCardValidation == "Y");
                ShowMainLoader = false;
                SelectedEmployerCommand.CanRun = true;
            }
            else
            {
                // When settings are rejected, this page is popped.
                await Navigation.PopAsync();
            }

        }


        public MultiEmployerListViewModel(IAccountService accountService, bool isTouchId)
        {
            _accountService = accountService;
            _isTouchId = isTouchId;

            SelectedEmployerCommand = new RelayCommand<EmployerDTO>(async (selectedEmployee) => await SelectedEmployer(selectedEmployee));

            if (accountService.CurrentUser != null)
            {
                EmployersList = accountService.CurrentUser.Employers.ToObservableCollection();
            }
        }

    }
}
