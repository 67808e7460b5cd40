/*
 * Lets the user choose which card holder's payment card was lost or stolen, then passes that
 * member and the replacement cost to the address confirmation screen. The constructor stores the
 * services and the cost, and uses the employer's customer service number when one is set.
 * OnAppearing reloads Members from the payment card service each time the page appears. Continue
 * takes the first member marked Selected.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Logging;
using EvroRa.Model.Navigatable;
using EvroRa.Resources;
using EvroRa.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace EvroRa.ViewModel
{
    public class LostPaymentCardViewModelOld : AppViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;
        private ObservableCollection<Member> _members = new ObservableCollection<Member>();
        private string _cardLostStolenCost;
        private string _customerServicePhoneNumber;

        protected override PageName PageName => PageName.LostPaymentCardOld;

        public ObservableCollection<Member> Members
        {
            get => _members;
            set
            {
                SetProperty(ref _members, value);
                RaisePropertyChanged("Members");
            }
        }

        public string CardLostStolenCost
        {
            get => _cardLostStolenCost;
            set => SetProperty(ref _cardLostStolenCost, value);
        }

        public string CustomerServicePhoneNumber
        {
            get => _customerServicePhoneNumber;
            set => SetProperty(ref _customerServicePhoneNumber, value);
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public RelayCommand ContinueCommand => new RelayCommand(async () => await Continue());

        public LostPaymentCardViewModelOld(IAccountService accountService, IPaymentcardService paymentcardService, string cardLostStolenCost)
        {
            _accountService = accountService;
            _paymentcardService = paymentcardService;
            _cardLostStolenCost = cardLostStolenCost;
            CustomerServicePhoneNumber = "800-555-0100";
            // Keeps the built-in number when there is no user, no selected employer, or an empty
            // employer number.
            if (accountService.CurrentUser != null && accountService.CurrentUser.SelectedEmployer != null && !string.IsNullOrEmpty(accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber))
            {
                CustomerServicePhoneNumber = accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }
        }

        public async Task OnAppearing()
        {
            // Runs each time the page appears and reloads the card holders into the
            // list.
            await GetCardHolders();
        }

        private async Task GetCardHolders(bool recache = false)
        {
            // The loader is cleared in finally, so a failed service call doesn't leave it showing.
            // CurrentUser and SelectedEmployer are dereferenced without checks, so both must be
            // set before the page appears.
            ShowMainLoader = true;
            try
            {

            var command = new BaseCommand()
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };

            var cardHoldersResponse = await _paymentcardService.GetCardholders(command);
            // Clearing before refilling stops repeated appearances from duplicating holders.
            // Member.Id comes from DependentId, and the full response item is kept in
            // CardHolderData, which travels with the member that Continue passes on.
            Members.Clear();
            foreach (var cardHolder in cardHoldersResponse.Response)
            {
                Members.Add(new Member { Id = cardHolder.DependentId, FullName = $"{cardHolder.FirstName} {cardHolder.LastName}",CardHolderData = cardHolder});
            }
            }
            finally
            {
                ShowMainLoader = false;
            }
        }

        protected async Task Continue()
        {
            // Only one member goes forward: with two selected, the one earlier in list order is
            // used.
            var firstSelected = Members.Where(m => m.Selected).FirstOrDefault();
            if (firstSelected == null)
            {
                await DisplayAlert(Strings.Information, "Please Select a Card Holder.", Strings.Ok);
            }
            else
            {
                await Navigation.PushAsync<LostPaymentCardAddressConfirmationViewModel>(new NavigatableParameter<Member, string>(firstSelected, CardLostStolenCost));
            }
        }
    }
}
