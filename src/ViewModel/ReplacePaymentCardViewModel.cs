/*
 * Shows a confirmation screen for ordering a replacement payment card and sends the replacement
 * request. The constructor takes the PaymentCard passed from the card list, keeps its cardholder
 * ID, and fills the bound texts: the replacement cost, a confirm line with the card name and
 * masked number, and the customer service wording and phone number. ConfirmCommand runs Confirm,
 * which locks the command and calls ReplacePaymentCard. On success it pops the page; on failure it
 * unlocks the command.
 */
using Acr.UserDialogs;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class ReplacePaymentCardViewModel : AppViewModel
    {
        #region Private Members
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;
        /// <summary>
        /// Taken from the card passed to the constructor. It is the only card detail the
        /// replacement request sends.
        /// </summary>
        private string _cardHolderId;
        private string _cardLostStolenCost;
        private string _customerServicePhoneNumber;
        private string _confirmInfo;
        private string _customerServiceInfoStart;
        private string _customerServiceInfoEnd;
        #endregion

        protected override PageName PageName => PageName.ReplacePaymentCard;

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

        public string ConfirmInfo
        {
            get => _confirmInfo;

            set => SetProperty(ref _confirmInfo, value);
        }

        public string CustomerServiceInfoStart
        {
            get => _customerServiceInfoStart;

            set => SetProperty(ref _customerServiceInfoStart, value);
        }

        public string CustomerServiceInfoEnd
        {
            get => _customerServiceInfoEnd;

            set => SetProperty(ref _customerServiceInfoEnd, value);
        }

        #region Commands
        private RelayCommand _confirmCommand;
        /// <summary>
        /// Every read returns the same RelayCommand, so setting CanRun on ConfirmCommand affects
        /// the bound command.
        /// </summary>
        public RelayCommand ConfirmCommand
        {
            get => _confirmCommand ?? (_confirmCommand = new RelayCommand(async () => await Confirm()));
        }
        /// <summary>
        /// Unlike ConfirmCommand, this and CallCustomerServiceCommand build a new RelayCommand on
        /// every read, so nothing set on them persists between reads.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get => new RelayCommand(async () => await Cancel());
        }
        public RelayCommand CallCustomerServiceCommand
        {
            get => new RelayCommand(CallCustomerService);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The card must not be null, because its fields are read straight away by
        /// SetCardNameAndNumber.
        /// </summary>
        public ReplacePaymentCardViewModel(IAccountService accountService, IPaymentcardService paymentcardService, PaymentCard replacePaymentCard) : base()
        {
            _accountService = accountService;
            _paymentcardService = paymentcardService;
            _cardHolderId = replacePaymentCard.CardHolderId;
            SetCardNameAndNumber(replacePaymentCard);
            SetCustomerServiceInfo();
        }

        /// <summary>
        /// The card name is the text before the first "(" in CardNameAndStatus. For "Gold Card
        /// (Active)" it is "Gold Card ", so ConfirmInfo becomes the confirm text, a space, "Gold
        /// Card ", a space, then the masked prefix followed by CardNumber. With no "(" the name
        /// stays empty.
        /// </summary>
        private void SetCardNameAndNumber(PaymentCard paymentCard)
        {
            var cardName = "";
            CardLostStolenCost = paymentCard.CardReplacementCost;
            var cardNumber = Strings.HidePaymentCardNumber + paymentCard.CardNumber;
            var s = paymentCard.CardNameAndStatus;
            var indexOfBrace = s.IndexOf("(");
            if (indexOfBrace >= 0)
            {
                cardName = s.Substring(0, indexOfBrace);
            }
            ConfirmInfo = Strings.ReplacePaymentCardConfirmInfo + " " + cardName + " " + cardNumber;
        }

        private void SetCustomerServiceInfo()
        {
            // A fixed default number, replaced by the selected employer's CustomerServiceNumber
            // when the user, the employer and that number are all present.
            CustomerServicePhoneNumber = "800-555-0100";

            if (_accountService.CurrentUser != null &&
                _accountService.CurrentUser.SelectedEmployer != null &&
                !string.IsNullOrEmpty(_accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber)
                )
            {
                CustomerServicePhoneNumber = _accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }
            // The start text gets a trailing space, and a null end text becomes an empty string.
            CustomerServiceInfoStart = Strings.ReplacePaymentCardInfoStart + " ";
            CustomerServiceInfoEnd = Strings.ReplacePaymentCardInfoEnd ?? "";
        }

        #endregion

        #region Command Methods
        protected async Task Cancel()
        {
            await Navigation.PopAsync();
        }

        #endregion

        #region API Call
        /// <summary>
        /// Sends the replacement request for the stored cardholder ID. It returns true only when
        /// the response exists and Status contains A000, after showing the server's ActionMessage.
        /// Otherwise it shows a service error followed by the status, which is empty when the
        /// response is null.
        /// </summary>
        public async Task<bool> ReplacePaymentCard()
        {
            AnalyticsHelper.Track(UserTapped.ReplacePaymentCard, PageName);

            var successStatus = false;

            var command = new PaymentCardCommand()
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
                CardHolderId = _cardHolderId
            };

            var response = await _paymentcardService.ReplacePaymentcard(command, false);

            if (response != null && response.Status.Contains("A000"))
            {
                await DisplayAlert(Strings.Information, response.Response.ActionMessage, Strings.Ok, new CancellationTokenSource());
                successStatus = true;
            }
            else
            {
                await DisplayAlert(Strings.Error, Strings.ServiceError + " " + response?.Status, Strings.Ok, new CancellationTokenSource());
            }

            return successStatus;
        }
        #endregion

        #region Command Methods
        protected async Task Confirm()
        {
            // Disabling the cached ConfirmCommand blocks a second tap while the request runs. On
            // success it stays disabled because the page is popped; on failure it is enabled
            // again.
            ConfirmCommand.CanRun = false;
            ShowMainLoader = true;
            bool successStatus = await ReplacePaymentCard();
            if (successStatus)
            {
                await Navigation.PopAsync();
            }
            else
            {
                ConfirmCommand.CanRun = true;
            }
            // The loader is cleared in both outcomes, after the pop on success.
            ShowMainLoader = false;
        }

        protected void CallCustomerService()
        {
            // Trim('-') removes any leading or trailing dashes before the number is handed to the
            // platform dialer.
            PhoneDialer.Open(CustomerServicePhoneNumber.Trim('-'));
        }
        #endregion
    }
}
