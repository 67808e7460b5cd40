/*
 * Lists the current employee's payment cardholders. OnAppearing clears Members and reloads it
 * through GetCardHolders, which maps each returned cardholder to a Member. RemoveCardholder
 * refuses to remove the "self" holder. For anyone else it calls the service and removes the member
 * from the list only on success. GoToAddDependentsPage hands the Members collection, the add flag
 * and the selected service type to DependentListViewModel.
 */
using Akavache;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Services.Interface;
using EvroRa.Resources;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Services;

namespace EvroRa.ViewModel
{
    public class PaymentCardHoldersViewModel : AppViewModel
    {
        private readonly ServiceTypeDTO _selectedServiceType;
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;

        public ObservableCollection<Member> Members { get; private set; }

        public RelayCommand GoToAddDependentsPageCommand { get; }
        /// <summary>
        /// Set by the constructor and passed on to DependentListViewModel as the third argument.
        /// </summary>
        public bool addUserEnabled { get; set; }
        public bool removeUserEnabled { get; set; }

        public PaymentCardHoldersViewModel(IAccountService accountService, IPaymentcardService paymentcardService,
            bool addUserEnabled = true, bool removeUserEnabled = false, ServiceTypeDTO selectedServiceType = null)
        {
            _accountService = accountService;
            _paymentcardService = paymentcardService;
            _selectedServiceType = selectedServiceType;

            this.addUserEnabled = addUserEnabled;
            this.removeUserEnabled = removeUserEnabled;

            Members = new ObservableCollection<Member>();

            // The command is created only when adding is enabled; otherwise
            // GoToAddDependentsPageCommand stays null.
            if (addUserEnabled)
            {
                GoToAddDependentsPageCommand = new RelayCommand(async () =>
                {
                    await GoToAddDependentsPage();
                }, canRun: true);
            }
        }

        public async Task OnAppearing()
        {
            // Clearing first keeps repeated appearances from adding duplicate entries.
            Members.Clear();
            await GetCardHolders(false);
        }
		
		private async Task GetCardHolders(bool recache = false)
        {
            ShowMainLoader = true;
            var cmd = new BaseCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };
            var response = await _paymentcardService.GetCardholders(cmd, recache);
            // A null response or a null Response list adds no cardholders, and the loader is
            // still hidden.
            if (response?.Response != null)
            foreach (var c in response.Response)
            {
                // Id comes from DependentId, FullName is first and last name joined by one space,
                // and the raw cardholder is kept in CardHolderData.
                Members.Add(new Member
                {
                    Id = c.DependentId,
                    FullName = c.FirstName + " " + c.LastName,
                    Relationship = c.Relationship,
                    CardHolderData = c
                });
            }
            ShowMainLoader = false;
        }
        public async Task<PaymentcardActionDTO> RemoveCardholder(Member selectedCardHolder, bool recache = false)
        {
            ShowMainLoader = true;
            PaymentcardActionDTO result = null;
            // The command is built before the "self" check but is sent only for other holders.
            var cmd = new RemoveCardHolderCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
                CardholderId = selectedCardHolder.Id
            };

            // The comparison ignores case with the invariant culture, so "Self" and "SELF" are
            // also blocked without a service call.
            if (String.Equals(selectedCardHolder.Relationship, "self", StringComparison.InvariantCultureIgnoreCase))
            {
                await DisplayAlert(Strings.Information, Strings.MainCardHolderNotRemoved, Strings.Ok);
            }
            else
            {
                var response = await _paymentcardService.RemoveCardholder(cmd, recache);
                if (response != null && response.Status.Contains("A000"))
                {
                    // The member is removed locally only after the service reports success, so a
                    // failure leaves the list as it was.
                    Members.Remove(selectedCardHolder);
                    await DisplayAlert(Strings.Success, Strings.CardHolderRemoved, Strings.Ok);
                }
                else
                {
                    // The message has the form "<CardHolderNotRemoved> <ErrorCode>:<status>". With
                    // a null response, the status part is empty.
                    await DisplayAlert(Strings.Error, Strings.CardHolderNotRemoved + " " + Strings.ErrorCode + ":" + response?.Status, Strings.Ok);
                }
            }
            ShowMainLoader = false;
            return result;
        }

        private async Task GoToAddDependentsPage()
        {
            AnalyticsHelper.Track(UserTapped.Dependents, PageName);
            var filterDTO = new FilterPaymentCardHoldersDTO();
            // The dependents page receives this view model's Members collection through the filter
            // DTO.
            filterDTO.Members = Members;
            await Navigation.PushAsync<DependentListViewModel>(new WithArgument<bool, bool, bool,FilterPaymentCardHoldersDTO,ServiceTypeDTO>(false, false, addUserEnabled, filterDTO, _selectedServiceType));

            // This second event is tracked after PushAsync returns, with the Dependents page name
            // as the tracked value.
            AnalyticsHelper.Track(PageName.Dependents, PageName);
        }

        protected override PageName PageName => PageName.PaymentCardHoldersPage;
    }
}
