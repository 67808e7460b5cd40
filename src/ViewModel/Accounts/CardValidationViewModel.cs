/*
 * Collects a card number typed into four separate fields, checks locally that together they form
 * 16 digits, and only then sends it with the user's employee and session ids to the account
 * service. A server rejection counts as one attempt: the fields are cleared and the remaining
 * tries are shown, until reaching the attempt limit logs the user out. A server acceptance repeats
 * the login flow with the stored token. All ids come from the account service's current user, so
 * that user must be set before validation runs.
 */
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using System.Linq;

namespace EvroRa.ViewModel.Accounts
{
    public class CardValidationViewModel : AppViewModel
    {
        /// <summary>
        /// The four segments are joined in order 1 to 4 at validation time. A null segment adds
        /// nothing to the string, so the result then fails the 16-digit check.
        /// </summary>
        private string _cardNumber1;
        private string _cardNumber2;
        private string _cardNumber3;
        private string _cardNumber4;
        /// <summary>
        /// Counts submissions that passed the local format check. It is never reset, so it spans
        /// the whole life of this view model, and ErrorValidation compares it with the limit.
        /// </summary>
        private int _currentAttempts;
        private readonly IAccountService _accountService;

        public PageName CurrentPage { get; private set;}

        public string CardNumber1
        {
            get { return _cardNumber1; }
            set { SetProperty(ref _cardNumber1, value); }
        }

        public string CardNumber2
        {
            get { return _cardNumber2; }
            set { SetProperty(ref _cardNumber2, value); }
        }

        public string CardNumber3
        {
            get { return _cardNumber3; }
            set { SetProperty(ref _cardNumber3, value); }
        }

        public string CardNumber4
        {
            get { return _cardNumber4; }
            set { SetProperty(ref _cardNumber4, value); }
        }

        public string CardValidationDescription { get; private set; }

        protected override PageName PageName => CurrentPage;

        public RelayCommand<string> CardValidationCommand { get; private set; }
        public RelayCommand<string> CardValidation3AttemptsCommand { get; private set; }

        public CardValidationViewModel(IAccountService accountService)
        {
            _accountService = accountService;
            CardValidationCommand = new RelayCommand<string>(async (x) => await ValidateCard(x));
            CustomAlertIsShown = false;
            // Formatted once at construction. If the user or the selected employer is null, the
            // service number argument is null and string.Format inserts nothing for it.
            CardValidationDescription = string.Format(Strings.CardValidationDescription, _accountService.CurrentUser?.SelectedEmployer?.CustomerServiceNumber);
        }

        private async Task TooManyAttempts()
        {
            await Logout();
            AnalyticsHelper.Track(PageName.Login, PageName.CardValidation);
        }

        private async Task ValidateCard(string cardNumber)
        {
            // The command parameter is discarded: the number is always rebuilt from the four bound
            // fields.
            cardNumber = this._cardNumber1 + this._cardNumber2 + this._cardNumber3 + this._cardNumber4;
            AnalyticsHelper.Track(UserTapped.Cardvalidation, PageName);
            // Disabled while validating so a second tap cannot start a parallel request. It is
            // re-enabled at the end whichever branch ran.
            CardValidationCommand.CanRun = false;

            var isCardValid = await ValidateCardNumber(cardNumber);

            if (isCardValid)
            {
                // Incremented before the server call, so ErrorValidation sees the attempt that
                // just failed. A local format failure never reaches this line and does not count.
                _currentAttempts++;

                string employeeId;
                // Uses the first employer's id when the selected employer has none but the first
                // one does. Otherwise the selected employer's value is used, even if it is null.
                if (_accountService.CurrentUser.SelectedEmployer.EmployeeID == null && _accountService.CurrentUser.Employers[0].EmployeeID != null)
                {
                    employeeId = _accountService.CurrentUser.Employers[0].EmployeeID;
                }
                else
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID;
                }

                var cardValidation = new CardValidation
                {
                    EmployeeId = employeeId,
                    SessionId = _accountService.CurrentUser.SessionID,
                    CardNumber = cardNumber
                };

                ShowMainLoader = true;
                var success = await _accountService.CardValidationAsync(cardValidation);
                ShowMainLoader = false;

                if (success)
                {
                    await RunLoginCommand(PageName.Login, this._accountService.CurrentUser.TouchIdToken, false);
                }
                else
                {
                    await ErrorValidation();
                }
            }

            CardValidationCommand.CanRun = true;
        }

        private async Task<bool> ValidateCardNumber(string cardNumber)
        {
            // Requires exactly 16 characters, each a digit per char.IsDigit, which also accepts
            // non-ASCII Unicode decimal digits.
            if (cardNumber.Length != 16 || !cardNumber.All(x => char.IsDigit(x)))
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.CardValidationError, Strings.Ok);
                return false;
            }

            return true;
        }

        private async Task ErrorValidation()
        {
            // Below the limit the user may retry; at or above it, the session is ended.
            if (_currentAttempts < Constants.CardValidationMaxAttempts)
            {
                this.CardNumber1 = string.Empty;
                this.CardNumber2 = string.Empty;
                this.CardNumber3 = string.Empty;
                this.CardNumber4 = string.Empty;
                // Shows how many tries remain. With a limit of 3 and one rejection recorded, the
                // message receives 2.
                await DisplayAlert(null, string.Format(Strings.CardValidationErrorWrongNumber, Constants.CardValidationMaxAttempts - _currentAttempts), Strings.Ok);
            }
            else
            {
                await TooManyAttempts();
            }
        }

        public async Task BackToLogin()
        {
            // Logs out only if the user confirms, and the loader covers the logout call.
            bool answer = await DisplayAlert(null, Strings.LogoutPrompt, Strings.Yes, Strings.No);
            if (answer)
            {
                ShowMainLoader = true;
                await Logout();
                ShowMainLoader = false;
            }
        }
    }
}
