/*
 * Backs the page for reporting one payment card as lost. The constructor derives the confirmation
 * text, the replacement note and the customer-service text from the card. It also keeps the card
 * holder id that ReportPaymentCard later sends. ConfirmCommand runs Confirm, which reports the
 * card, pops the page on success and re-enables the command on failure. CancelCommand only pops
 * the page, and CallCustomerServiceCommand opens the phone dialer with the chosen number.
 */
using Akavache;
using EvroRa.Analytics;
using EvroRa.DTO;
using EvroRa.Services;
using EvroRa.Common;
using EvroRa.Resources;
using System;
using System.Threading.Tasks;
using EvroRa.Models;
using EvroRa.Services.Interface;
using Xamarin.Essentials;

namespace EvroRa.ViewModel
{
    public class LostPaymentCardViewModel : AppViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;

        private PaymentCard _lostPaymentCard;
        /// <summary>
        /// Captured from the card in SetCardNameAndNumber; it is the only field that tells the
        /// service which card to report.
        /// </summary>
        private string _cardHolderId;
        private string _cardLostStolenCost;

        private string _customerServicePhoneNumber;
        private string _confirmInfo;
        private string _customerServiceInfoStart;
        private string _customerServiceInfoEnd;
        private string _replaceCardNote;

        public string CardLostStolenCost { get => _cardLostStolenCost; set => SetProperty(ref _cardLostStolenCost, value); }
        public string CustomerServicePhoneNumber { get => _customerServicePhoneNumber; set => SetProperty(ref _customerServicePhoneNumber, value); }
        
        public string ConfirmInfo { get => _confirmInfo; set => SetProperty(ref _confirmInfo, value); }
        public string CustomerServiceInfoStart { get => _customerServiceInfoStart; set => SetProperty(ref _customerServiceInfoStart, value); }
        public string CustomerServiceInfoEnd { get => _customerServiceInfoEnd; set => SetProperty(ref _customerServiceInfoEnd, value); }
        public string ReplaceCardNote { get => _replaceCardNote; set => SetProperty(ref _replaceCardNote, value); }


        private RelayCommand _confirmCommand;

        /// <summary>
        /// The command is created once and cached, so setting CanRun on ConfirmCommand inside
        /// Confirm changes the bound instance.
        /// </summary>
        public RelayCommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new RelayCommand(async () =>
        {
            await Confirm();
        }, true));

        /// <summary>
        /// Each read of this property builds a new RelayCommand, so any state set on one instance
        /// is not kept the way ConfirmConmmand's cached instance keeps it.
        /// </summary>
        public RelayCommand CancelCommand => new RelayCommand(async () =>
        {
            await Cancel();
        }, true);

        public RelayCommand CallCustomerServiceCommand => new RelayCommand(CallCustomerService, true);

        public LostPaymentCardViewModel(IAccountService accountService, IPaymentcardService paymentcardService, PaymentCard lostPaymentCard)
        {
            _accountService = accountService;
            _paymentcardService = paymentcardService;
            _lostPaymentCard = lostPaymentCard;

            SetCardNameAndNumber(lostPaymentCard);

            SetCustomerServiceInfo();
        }
        private void SetCardNameAndNumber(PaymentCard paymentCard)
        {
            string cardHolderName = "";
            CardLostStolenCost = paymentCard.CardLostStolenCost;
            string confirmCardLostStolen = Strings.HidePaymentCardNumber + paymentCard.CardNumber;

            // The holder name is the text before the first "(". For example, "Card Holder
            // (Active)" gives "Card Holder " with its trailing space. With no "(", the name stays
            // empty.
            int endOfName = paymentCard.CardNameAndStatus.IndexOf("(");
            _cardHolderId = paymentCard.CardHolderId;
            if (endOfName >= 0)
            {
                cardHolderName = paymentCard.CardNameAndStatus.Substring(0, endOfName);
            }
            // The result has the form "<LostPaymentCardConfirmInfo> <name>
            // <HidePaymentCardNumber><CardNumber>". An empty name leaves two spaces in a row.
            ConfirmInfo = Strings.LostPaymentCardConfirmInfo + " " + cardHolderName + " " + confirmCardLostStolen;
            // Card type 51001 gets the plain note. Every other type gets
            // ReplaceCardNoteSeparateEntity formatted with the card number.
            if (paymentCard.CardTypeId == 51001)
            {
                ReplaceCardNote = Strings.ReplaceCardNote;
            }
            else
            {
                ReplaceCardNote = string.Format(Strings.ReplaceCardNoteSeparateEntity, paymentCard.CardNumber);
            }
        }
        private void SetCustomerServiceInfo()
        {
            // Same fallback rule as the address confirmation page: the employer's number is used
            // only when the user, the employer and a non-empty number all exist.
            CustomerServicePhoneNumber = "800-555-0199";
            if (_accountService.CurrentUser != null && _accountService.CurrentUser.SelectedEmployer != null && !string.IsNullOrEmpty(_accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber))
            {
                CustomerServicePhoneNumber = _accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }
            CustomerServiceInfoStart = Strings.LostPaymentCardInstructions + " ";
            CustomerServiceInfoEnd = "";
        }

        protected async Task Cancel()
        {
            await Navigation.PopAsync();
        }

        protected override PageName PageName => PageName.LostPaymentCard;

        /// <summary>
        /// Returns true only when the status contains "A000"; a null response shows the error alert
        /// without a status.
        /// </summary>
        public async Task<bool> ReportPaymentCard()
        {
            AnalyticsHelper.Track(UserTapped.LostPaymentCard, PageName);
            bool successStatus = false;

            var cmd = new PaymentCardCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
                CardHolderId = _cardHolderId
            };
            var response = await _paymentcardService.ReportPaymentcard(cmd);

            // Success means the status contains "A000" anywhere in it. A null response fails
            // without a status being read.
            if (response != null && response.Status.Contains("A000"))
            {
                await DisplayAlert(Strings.Information, Strings.SuccessfullyRemovedCardholderMessage, Strings.Ok);
                successStatus = true;
            }
            else
            {
                // With a null response, the message is ServiceError followed by a single space.
                await DisplayAlert(Strings.Error, Strings.ServiceError + " " + response?.Status, Strings.Ok);
            }
            return successStatus;
        }

        protected async Task Confirm()
        {
            // The command is disabled during the request. It is re-enabled only on failure,
            // because on success the page is popped.
            ConfirmCommand.CanRun = false;
            ShowMainLoader = true;

            var success = await ReportPaymentCard();
            if (success)
            {
                await Navigation.PopAsync();
            }
            else
            {
                ConfirmCommand.CanRun = true;
            }
            ShowMainLoader = false;
        }
        protected void CallCustomerService()
        {
            // Trim('-') strips hyphens only at the ends. Inner hyphens, such as those in the
            // fallback number, reach PhoneDialer.Open unchanged.
            PhoneDialer.Open(CustomerServicePhoneNumber.Trim('-'));
        }
    }
}
