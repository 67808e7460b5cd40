/*
 * Drives the confirmation step of reporting a lost payment card. The constructor stores the
 * services, the member and the card cost, picks a customer-service number, and wires
 * ContinueCommand to Continue. Continue disables the command and shows the loader. It then calls
 * ReportPaymentCard, which tracks the tap, sends a report built from the current user's employee
 * and session IDs, and shows an information or error alert. Finally it pops two pages off the
 * navigation stack and hides the loader.
 */
using System;
using System.Threading.Tasks;
using Akavache;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Services;
using EvroRa.Resources;
using EvroRa.Services.Interface;
using Xamarin.Essentials;

namespace EvroRa.ViewModel
{
    class LostPaymentCardAddressConfirmationViewModel : AppViewModel
    {

        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;

        private string _cardLostStolenCost;

        private string _customerServicePhoneNumber;

        protected override PageName PageName => PageName.LostPaymentCardAddressConfirmation;

        public RelayCommand ContinueCommand { get; private set; }

        public string CardLostStolenCost { get => _cardLostStolenCost; set => SetProperty(ref _cardLostStolenCost, value); }
        public Member SelectedMember { get; private set; }
        public string CustomerServicePhoneNumber { get => _customerServicePhoneNumber; set => SetProperty(ref _customerServicePhoneNumber, value); }

        public LostPaymentCardAddressConfirmationViewModel(IAccountService accountService, IPaymentcardService paymentcardService, Member selectedMember, string cardLostStolenCost)
        {
            _accountService = accountService;
            _paymentcardService = paymentcardService;

            SelectedMember = selectedMember;
            // Writes the backing field directly, so the constructor raises no change notification
            // for the cost.
            _cardLostStolenCost = cardLostStolenCost;

            ContinueCommand = new RelayCommand(async () =>
            {
                await Continue();
            }, true);

            ContinueCommand.CanRun = true;

            // The fixed number is only a fallback. It is replaced when the current user, their
            // selected employer and a non-empty CustomerServiceNumber all exist.
            CustomerServicePhoneNumber = "800-555-0199";
            if (accountService.CurrentUser != null && accountService.CurrentUser.SelectedEmployer != null && !string.IsNullOrEmpty(accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber))
            {
                CustomerServicePhoneNumber = accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }
        }

        public async Task<PaymentcardActionDTO> ReportPaymentCard(bool recache = false)
        {
            AnalyticsHelper.Track(UserTapped.LostPaymentCardAddressConfirmation, PageName);
            PaymentcardActionDTO result = null;

            // Unlike the report sent from LostPaymentCardViewModel, this command carries no
            // CardHolderId, only the employee and session IDs.
            var cmd = new PaymentCardCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };
            var response = await _paymentcardService.ReportPaymentcard(cmd);

            // Success is any status containing "A000"; on a null response the else branch shows
            // the error alert without a status.
            if (response != null && response.Status.Contains("A000"))
            {
                // On success the alert text comes from the service's ActionMessage, not from a
                // local resource string.
                await DisplayAlert(Strings.Information, response.Response.ActionMessage, Strings.Ok);
            }
            else
            {
                await DisplayAlert(Strings.Error, response?.Status, Strings.Ok);
            }
            return result;
        }

        protected async Task Continue()
        {
            // CanRun is never set back to true here, so the command cannot run again after the
            // page closes.
            ContinueCommand.CanRun = false;
            ShowMainLoader = true;

            await ReportPaymentCard();
            // Two pops remove this page and the page beneath it, whatever the outcome of the
            // report.
            await Navigation.PopAsync();
            await Navigation.PopAsync();
            
            ShowMainLoader = false;
        }
    }
}
