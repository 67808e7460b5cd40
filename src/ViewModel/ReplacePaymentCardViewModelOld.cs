/*
 * Lets the user pick one cardholder and order a replacement payment card for them. OnAppearing
 * loads the cardholders into Members and shows the main loader meanwhile. The view marks a member
 * as Selected, and Continue takes the first selected one and calls ReplacePaymentCard. The
 * replacement counts as done when the response status contains "A000": the result message is shown
 * and the page is popped. Otherwise an error alert shows and the page stays open.
 */
using Acr.UserDialogs;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Resources;
using EvroRa.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class ReplacePaymentCardViewModelOld : AppViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;
        private string _cardReplacementCost;
        private string _customerServicePhoneNumber;

        protected override PageName PageName => PageName.ReplacePaymentCardOld;

        private ObservableCollection<Member> _members = new ObservableCollection<Member>();
        public ObservableCollection<Member> Members { get { return _members; } set { SetProperty(ref _members, value); RaisePropertyChanged(nameof(Members)); } }

        public string CardReplacementCost { get { return _cardReplacementCost; } set { SetProperty(ref _cardReplacementCost, value); } }

        public string CustomerServicePhoneNumber { get { return _customerServicePhoneNumber; } set { SetProperty(ref _customerServicePhoneNumber, value); } }

        /// <summary>
        /// Each read of this property returns a new RelayCommand over Continue.
        /// </summary>
        public RelayCommand ContinueCommand
        {
            get
            {
                return new RelayCommand(async () => { await Continue(); });
            }
        }

        public ReplacePaymentCardViewModelOld(IAccountService accountService, IPaymentcardService paymentcardService, string cardReplacementCost)
        {
            this._accountService = accountService;
            this._paymentcardService = paymentcardService;
            // Stored in the field directly, so no change notification is raised for the cost here.
            this._cardReplacementCost = cardReplacementCost;

            // The fixed number is only a default. It is replaced when the current user, selected
            // employer and a non-empty employer number are all present.
            this.CustomerServicePhoneNumber = "800-555-0100";
            if (accountService.CurrentUser != null && accountService.CurrentUser.SelectedEmployer != null && !String.IsNullOrEmpty(accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber))
            {
                this.CustomerServicePhoneNumber = accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }
        }

        public async Task OnAppearing()
        {
            await GetCardHolders();
        }

        private async Task GetCardHolders(bool recache = false)
        {
            // The loader is turned off once loading ends, whether or not the call succeeds.
            this.ShowMainLoader = true;
            try
            {

            var request = new BaseCommand()
            {
                employeeId = this._accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = this._accountService.CurrentUser.SessionID
            };

            var ret = await this._paymentcardService.GetCardholders(request);
            // Members are cleared first, so each OnAppearing reloads the holders.
            Members.Clear();
            // Each cardholder becomes a Member keyed by DependentId, with the raw cardholder kept
            // in CardHolderData.
            foreach (var cardHolder in ret.Response)
            {
                Members.Add(new Member()
                {
                    Id = cardHolder.DependentId,
                    FullName = cardHolder.FirstName + " " + cardHolder.LastName,
                    CardHolderData = cardHolder
                });
            }
            }
            finally
            {
                this.ShowMainLoader = false;
            }
        }

        /// <summary>
        /// Sends the replacement request for the given holder's Id and alerts in both outcomes.
        /// Returns the response payload on success and null otherwise.
        /// </summary>
        public async Task<PaymentcardActionDTO> ReplacePaymentCard(Member selectedCardHolder, bool recache = false)
        {
            this.ShowMainLoader = true;

            PaymentcardActionDTO result = null;

            var request = new PaymentCardCommand()
            {
                employeeId = this._accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = this._accountService.CurrentUser.SessionID,
                CardHolderId = selectedCardHolder.Id
            };

            var response = await this._paymentcardService.ReplacePaymentcard(request, recache);
            // Success needs a non-null response whose Status contains "A000"; anything else takes
            // the error branch.
            if (response != null && response.Status.Contains("A000"))
            {
                result = response.Response;
                await DisplayAlert(Strings.Information, result.ActionMessage, Strings.Ok);
            }
            else
            {
                // With a null response the conditional access yields null, so the message ends
                // with the service error text and a trailing space.
                await DisplayAlert(Strings.Error, Strings.ServiceError + " " + response?.Status, Strings.Ok);
            }

            // The loader is cleared only after the awaited alert call returns.
            this.ShowMainLoader = false;

            return result;
        }

        protected async Task Continue()
        {
            // If several members are marked, the first in list order is used.
            Member selectedCardHolder = this.Members.Where(m => m.Selected).FirstOrDefault();

            if (selectedCardHolder == null)
            {
                await DisplayAlert(Strings.Error, "Please Select a Card Holder.", Strings.Ok);
            }
            else
            {
                // The page closes once the server has ordered the replacement.
                if (await ReplacePaymentCard(selectedCardHolder) != null)
                {
                    await this.Navigation.PopAsync();
                }
            }           
        }
    }
}
