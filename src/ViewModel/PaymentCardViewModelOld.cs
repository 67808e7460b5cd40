/*
 * Loads one employee's payment card details and employer settings for display, and offers commands
 * that open the lost-card, replacement and cardholder pages. OnAppearing first fetches card
 * details, which fill the bound string properties. It then fetches settings, which rebuild the
 * three navigation commands. Both requests use the current user's selected employer employee ID
 * and session ID from the account service. Until settings arrive the three navigation commands
 * stay null, and a feature turned off in settings gets a command that shows an alert instead of
 * navigating.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Services;
using EvroRa.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using EvroRa.Resources;

namespace EvroRa.ViewModel
{
    public class PaymentCardViewModelOld : AppViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;
        public string _cardNumber;
        public string _cardExpiry;
        public string _pinGenerationDate;
        public string _mailDate;
        private string _cardStatus;
        private string _cardholderName;
        private string _accountsOnCard;
        private string _cardReplacementCost;
        private string _cardLostStolenCost;

        protected override PageName PageName => PageName.PaymentCards;

        public ObservableCollection<Member> Members { get; private set; }

        public RelayCommand GoToLostPaymentCardPageCommand { get; private set; }
        public RelayCommand GoToReplacePaymentCardPageCommand { get; private set; }
        public RelayCommand GoToPaymentCardHoldersPageCommand { get; private set; }
        public string CardNumber { get { return _cardNumber; } set { SetProperty(ref _cardNumber, value); RaisePropertyChanged(nameof(CardNumber)); } }
        public string CardExpiry { get { return _cardExpiry; } set { SetProperty(ref _cardExpiry, value); RaisePropertyChanged(nameof(CardExpiry)); } }
        public string PinGenerationDate { get { return _pinGenerationDate; } set { SetProperty(ref _pinGenerationDate, value); RaisePropertyChanged(nameof(CardExpiry)); } }
        public string MailDate { get { return _mailDate; } set { SetProperty(ref _mailDate, value); RaisePropertyChanged(nameof(MailDate)); } }
        public string CardStatus { get { return _cardStatus; } set { SetProperty(ref _cardStatus, value); RaisePropertyChanged(nameof(CardStatus)); } }      
        /// <summary>
        /// Unlike the setters above, these four make no extra RaisePropertyChanged call after
        /// SetProperty.
        /// </summary>
        public string CardholderName { get { return _cardholderName; }  set { SetProperty(ref _cardholderName, value); } }
        public string AccountsOnCard { get { return _accountsOnCard; } set { SetProperty(ref _accountsOnCard, value); } }
        public string CardReplacementCost { get { return _cardReplacementCost; } set { SetProperty(ref _cardReplacementCost, value); } }
        public string CardLostStolenCost { get { return _cardLostStolenCost; } set { SetProperty(ref _cardLostStolenCost, value); } }

        /// <summary>
        /// Records the tap, pushes the lost-card view model with the cost in an anonymous argument
        /// object, and records the page view only after the awaited push returns.
        /// </summary>
        async Task GoToLostPaymentCardPage(string CardLostStolenCost)
        {
            AnalyticsHelper.Track(UserTapped.LostPaymentCard, this.PageName);
            await this.Navigation.PushAsync<LostPaymentCardViewModelOld>(new { CardLostStolenCost });
            AnalyticsHelper.Track(PageName.LostPaymentCard, this.PageName);
        }       

        /// <summary>
        /// Same order as the lost-card path: track the tap, await the push with the replacement
        /// cost, then track the page.
        /// </summary>
        async Task GoToReplacePaymentCardPage(string CardReplacementCost)
        {           
            AnalyticsHelper.Track(UserTapped.ReplacePaymentCard, this.PageName);
            await this.Navigation.PushAsync<ReplacePaymentCardViewModelOld>(new { CardReplacementCost });
            AnalyticsHelper.Track(PageName.ReplacePaymentCard, this.PageName);
        }

        /// <summary>
        /// Both flags come from the settings DTO captured in GetSettings and are handed on to the
        /// cardholder page.
        /// </summary>
        async Task GoToPaymentCardHoldersPage(bool addUserEnabled, bool removeUserEnabled)
        {
            AnalyticsHelper.Track(UserTapped.PaymentCardsEdit, this.PageName);
            await this.Navigation.PushAsync<PaymentCardHoldersViewModel>(new { addUserEnabled, removeUserEnabled });
            AnalyticsHelper.Track(PageName.PaymentCardHoldersPage, this.PageName);
        }      

        public RelayCommand CancelCommand { get; private set; }

        protected async Task Cancel()
        {
            await this.Navigation.PopAsync();
        }

        public PaymentCardViewModelOld(IAccountService accountService, IPaymentcardService paymentcardService)
        {
            this._accountService = accountService;
            this._paymentcardService = paymentcardService;

            // Only Cancel is wired here, because the navigation commands depend on settings and
            // are built in GetSettings.
            this.CancelCommand = new RelayCommand(async () => { await this.Cancel(); });
        }

        public async Task OnAppearing()
        {     
            // Details load before settings. The commands built afterwards read CardReplacementCost
            // and CardLostStolenCost when tapped, so they use the values GetDetail set.
            await GetDetail();
            await GetSettings();
        }

        private async Task GetDetail(bool recache = false)
        {
            var request = new BaseCommand()
            {
                employeeId = this._accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = this._accountService.CurrentUser.SessionID,            
            };
                      
            var ret = await this._paymentcardService.GetPaymentcardDetail(request);
            // When the call or its Response is null, every displayed property keeps its previous
            // value.
            if (ret != null && ret.Response != null)
            {
                CardNumber = ret.Response.CardNumber;
                CardStatus = ret.Response.CardStatus;
                // The name comes from the signed-in user rather than the card response, with first
                // and last name joined by one space.
                CardholderName = this._accountService.CurrentUser.FirstName + " " + this._accountService.CurrentUser.LastName;
                // Only a null expiry or PIN date becomes "N/A"; an empty string passes through
                // unchanged.
                CardExpiry = ret.Response.ExpirationDate == null ? "N/A" : ret.Response.ExpirationDate;
                PinGenerationDate = ret.Response.PinGenerationDate == null ? "N/A" : ret.Response.PinGenerationDate;
                // MailDate arrives as Unix seconds in a string. A null, empty or non-numeric
                // value shows as "N/A".
                MailDate = long.TryParse(ret.Response.MailDate, out var mailSeconds) ? mailSeconds.UnixTimeStampToDateTimeString() : "N/A";
                CardReplacementCost = ret.Response.CardReplacementCost;
                CardLostStolenCost = ret.Response.CardLostStolenCost;

                // The property is reset first so a reload does not append to old text. Each +=
                // goes through the setter, so the value is rebuilt step by step. For example, ["
                // 1234 ", "5678"] gives "1234 ,\n5678".
                AccountsOnCard = "";
                var i = 0;
                foreach (var accountOnCard in ret.Response.AccountsOnCard)
                {
                    // Only entries after the first get a separator, so the text never starts with
                    // one.
                    if (i >= 1)
                    {
                        AccountsOnCard += " ,\n";
                    }

                    AccountsOnCard += accountOnCard.Trim();

                    i++;
                }
            }
        }

        public async Task<PaymentcardSettingsDTO> GetSettings(bool recache = false)
        {
            // Stays null when the call or its Response is null, and in that case the commands are
            // left as they were.
            PaymentcardSettingsDTO result = null;

            var request = new BaseCommand()
            {
                employeeId = this._accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = this._accountService.CurrentUser.SessionID
            };

            var ret = await this._paymentcardService.GetPaymentcardSettings(request);
            if (ret != null && ret.Response != null)
            {
                result = ret.Response;

                if (result.CanOrderReplacement)
                {
                    // The lambda reads CardReplacementCost at tap time, not when the command is
                    // created.
                    this.GoToReplacePaymentCardPageCommand = new RelayCommand(async () => { await this.GoToReplacePaymentCardPage(this.CardReplacementCost); });
                }
                else
                {
                    // With the feature off, a tap shows a fixed alert and does not navigate.
                    this.GoToReplacePaymentCardPageCommand = new RelayCommand(async () => { await this.DisplayAlert("Disabled", "Your employer disabled this feature.", Strings.Ok); });
                }

                if (result.CanReportMissing)
                {
                    this.GoToLostPaymentCardPageCommand = new RelayCommand(async () => { await this.GoToLostPaymentCardPage(this.CardLostStolenCost); });
                }
                else
                {
                    this.GoToLostPaymentCardPageCommand = new RelayCommand(async () => { await this.DisplayAlert("Disabled", "Your employer disabled this feature.", Strings.Ok); });
                }

                // Built every time settings arrive, and captures this result's two flags for the
                // cardholder page.
                this.GoToPaymentCardHoldersPageCommand = new RelayCommand(async () => { await this.GoToPaymentCardHoldersPage(result.AddUserEnabled, result.RemoveUserEnabled); });
                // The commands are replaced rather than changed, so these notifications let
                // bindings pick up the new instances.
                RaisePropertyChanged(nameof(GoToReplacePaymentCardPageCommand));
                RaisePropertyChanged(nameof(GoToLostPaymentCardPageCommand));
                RaisePropertyChanged(nameof(GoToPaymentCardHoldersPageCommand));
            }

            return result;
        }
    }
}
