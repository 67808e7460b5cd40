/*
 * Collects the first step of a payment claim (date of service, provider and amount), checks it,
 * and passes it on to step two. The constructor sets up the commands, and when it gets an existing
 * claim while no claim is in progress, it fills the fields from that claim for editing. Choosing a
 * payee opens the payee list, and the chosen payee comes back as a "selectedItem" message. The
 * static NewClaim holds the claim between pages. It is written when moving to step two and cleared
 * when the claim is cancelled.
 */
using System;
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Common;
using EvroRa.DTO;
using System.Globalization;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.UI.Views;
using System.Threading.Tasks;
using EvroRa.Helpers;
using Xamarin.Forms;
using Microsoft.AppCenter;

namespace EvroRa.ViewModel
{
    public class PaymentProcessStep1ViewModel : AppViewModel
    {
        private string _navigationBarTitle;
        /// <summary>
        /// Id of the current payee. SelectedProvider compares against it to decide whether to
        /// refresh the label, and SavePaymentInformation copies it into PayToId.
        /// </summary>
        private string _payeeId { get; set; }
        private string _paymentAmmount;
        private string _paymentProcessHeader;
        private DateTime? _selectedDate;
        private string _dateOfServiceLabel;
        private bool _isProviderReadOnly;
        private bool _accesibilitySetFocus;
        private PayeeDTO _selectedProvider;
        private string _providerLabel;
        private string _providerPlaceholder;
        /// <summary>
        /// Set only when the constructor loads an existing claim. It decides whether
        /// SavePaymentInformation carries the claim's other fields forward or leaves them empty.
        /// </summary>
        private bool _isEditing { get; set; }
        public bool IsPayProvider { get; set; }
        /// <summary>
        /// Static, so it outlives this view model. The constructor loads edit data only while it is
        /// null, and CancelPayment sets it back to null so the next claim starts fresh.
        /// </summary>
        public static ClaimPreprocessDTO NewClaim { get; set; }
        /// <summary>
        /// Fixed culture for amount parsing, so "$1,234.50" is read the same way whatever the
        /// device's region settings are.
        /// </summary>
        private readonly CultureInfo _enUsCulture = new CultureInfo("en-US");

        public string NavigationBarTitle
        {
            get => _navigationBarTitle;
            set => SetProperty(ref _navigationBarTitle, value);
        }

        public string PaymentAmmount
        {
            get => _paymentAmmount;
            set => SetProperty(ref _paymentAmmount, value);
        }

        public string PaymentProcessHeader
        {
            get => _paymentProcessHeader;
            set => SetProperty(ref _paymentProcessHeader, value);
        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            // Every assignment raises AccesibilitySetFocus, even a null date. The label is
            // rewritten only when a date is present, so clearing the date leaves the old label
            // text in place.
            set
            {
                SetProperty(ref _selectedDate, value);

                if (_selectedDate.HasValue)
                    DateOfServiceLabel = _selectedDate.Value.ToString("MM/dd/yyyy");

                AccesibilitySetFocus = true;
            }
        }

        public string DateOfServiceLabel
        {
            get => _dateOfServiceLabel;
            set => SetProperty(ref _dateOfServiceLabel, value);
        }

        public bool IsProviderReadOnly
        {
            get => _isProviderReadOnly;
            set => SetProperty(ref _isProviderReadOnly, value);
        }

        public bool AccesibilitySetFocus
        {
            get => _accesibilitySetFocus;
            set => SetProperty(ref _accesibilitySetFocus, value);
        }

        public PayeeDTO SelectedProvider
        {
            get => _selectedProvider;
            // The label and id are updated only when the payee id changes. When _payeeId is still
            // null, Equals returns false, so the first selection always updates them.
            set
            {
                SetProperty(ref _selectedProvider, value);

                if (!_selectedProvider.PayeeId.Equals(_payeeId))
                {
                    _payeeId = _selectedProvider.PayeeId;
                    ProviderLabel = _selectedProvider.Name;
                }
            }
        }

        public string ProviderLabel
        {
            get => _providerLabel;
            set => SetProperty(ref _providerLabel, value);
        }

        public string ProviderPlaceholder
        {
            get => _providerPlaceholder;
            set => SetProperty(ref _providerPlaceholder, value);
        }

        public RelayCommand GoToStep2Command { get; private set; }
        /// <summary>
        /// CanRun is turned off first so repeated taps can't start this twice while validation or
        /// navigation is pending. It is turned back on whether validation passes or fails.
        /// </summary>
        private async Task GoToStep2()
        {
            GoToStep2Command.CanRun = false;
            AnalyticsHelper.Track(UserTapped.NextStep,PageName);
            await WaitAnimation();

            if (await ValidateStep1())
            {
                // The built claim is kept in the static NewClaim. The pushed step-two view model
                // gets the title and an empty ClaimPreprocessDTO, not this object.
                NewClaim = SavePaymentInformation();
                await Navigation.PushAsync<PaymentProcessStep2ViewModel>((_navigationBarTitle, new ClaimPreprocessDTO()));
                AnalyticsHelper.Track(Analytics.PageName.PaymentProcessStep2,PageName);
            }

            GoToStep2Command.CanRun = true;
        }

        public RelayCommand CancelPaymentCommand { get; private set; }
        private async Task CancelPayment()
        {
            CancelPaymentCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.CancelClaim,PageName);
            var confirmCancelPayment =  await DisplayAlert(null, Strings.CancelClaimProcessMessage, Strings.Yes, Strings.No);

            // After the user confirms, this goes to the dashboard, clears the navigation root, and
            // resets the static claim and document list so no leftover state reaches a later
            // claim.
            if (confirmCancelPayment)
            {
                await Navigation.PushAsync<DashboardViewModel>(PageName);
                ClearNavigationRoot();
                NewClaim = null;
                PaymentProcessStep2ViewModel.ClaimDocsList = null;
            }

            CancelPaymentCommand.CanRun = true;
        }

        public RelayCommand SelectPayeeCommand { get; private set; }
        private async Task SelectPayee()
        {
            SelectPayeeCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.SelectPayee,PageName);

            // Only navigates. The chosen payee comes back through the "selectedItem" subscription
            // set up in the constructor.
            await Navigation.PushAsync<PayeeListViewModel>(false);
            AnalyticsHelper.Track(Analytics.PageName.AddPayee,PageName);

            SelectPayeeCommand.CanRun = true;
        }

        /// <summary>
        /// Passed to each analytics Track call as the source page.
        /// </summary>
        protected override PageName PageName => PageName.PaymentProcessStep1;

        public PaymentProcessStep1ViewModel(IAccountService accountService, IClaimService claimService,
            string screenTitle, ClaimPreprocessDTO preprocessClaim, bool isPayProvider)
        {
            NavigationBarTitle = screenTitle;
            IsPayProvider = isPayProvider;
            ProviderPlaceholder = IsPayProvider ? Strings.ProviderPlaceholder : Strings.VendorProvider;

            // Loads edit data only if the given claim has an id and no claim is already in
            // progress. An unfinished NewClaim is never replaced by another one.
            if (preprocessClaim != null && !string.IsNullOrEmpty(preprocessClaim.ClaimId) && NewClaim == null)
            {
                NewClaim = preprocessClaim;
                NewClaim.ClaimIdDecoded = DecodeClaims.DecodeClaimId(preprocessClaim.ClaimId);
                _isEditing = true;
                SetPreprocessClaimData();
            }

            // Any AppViewModel that sends "selectedItem" with a PayeeDTO sets the provider here,
            // which then updates ProviderLabel through the SelectedProvider setter.
            MessagingCenter.Subscribe<AppViewModel, PayeeDTO>(this, "selectedItem", (sender, arg) =>
            {
                SelectedProvider = arg;
            });

            SelectPayeeCommand = new RelayCommand(async () => await SelectPayee());
            GoToStep2Command = new RelayCommand(async () => await GoToStep2());
            CancelPaymentCommand = new RelayCommand(async () => await CancelPayment());

            // FirstName is trimmed of trailing spaces. A null name reaches string.Format as null
            // and shows up as empty text.
            PaymentProcessHeader =
                string.Format(Strings.PaymentStep1HeaderText,
                    accountService.CurrentUser.FirstName?.TrimEnd());
        }

        /// <summary>
        /// Copies the edited claim into the bound fields. DateOfService is parsed with the device's
        /// current culture, and today's date is used if it can't be parsed. _payeeId is set from
        /// PayToId, so picking the same payee again doesn't rewrite the label.
        /// </summary>
        private void SetPreprocessClaimData()
        {
            if (NewClaim != null)
            {
                var selectedDate = DateTime.Now;
                if (DateTime.TryParse(NewClaim.DateOfService, out var dateOfService))
                {
                    selectedDate = dateOfService;
                }

                DateOfServiceLabel = selectedDate.ToString("MM/dd/yyyy");
                // Going through the SelectedDate setter also rewrites the label and sets the
                // accessibility focus flag.
                SelectedDate = selectedDate;
                ProviderLabel = NewClaim.ProviderName;
                _payeeId = NewClaim.PayToId;
                PaymentAmmount = NewClaim.ClaimAmount;
            }
            else
            {
                Crashes.TrackError(new ArgumentException("Invalid Claim State"));
            }

            ShowMainLoader = false;
        }

        /// <summary>
        /// Checks run in a fixed order, and only the first failure is shown: date, then a date that
        /// isn't in the future, then provider, then empty amount, then en-US format, then numeric
        /// value, then zero.
        /// </summary>
        private async Task<bool> ValidateStep1()
        {
            if (!SelectedDate.HasValue || !SelectedDate.Value.IsAValidDate())
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.PleaseSelectADateOfService, Strings.Ok);
                return false;
            }

            // This compares against the current time, so a date picked as today (midnight) passes.
            if (SelectedDate.Value > DateTime.Now)
            {
                await DisplayAlert(null, Strings.FutureDateOfServiceError, Strings.Ok);
                return false;
            }

            if (string.IsNullOrEmpty(ProviderLabel))
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.PleaseSelectWhoIsTheProvider, Strings.Ok);
                return false;
            }

            if (string.IsNullOrEmpty(PaymentAmmount))
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.AmountFieldCannotBeEmpty, Strings.Ok);
                return false;
            }

            // A format check only, and the parsed value is thrown away. For example, "$1,234.50"
            // passes, while text with letters such as "12abc" fails and shows the
            // language-settings message.
            if (!double.TryParse(PaymentAmmount,
                NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint | NumberStyles.AllowCurrencySymbol |
                NumberStyles.AllowLeadingSign,
                _enUsCulture, out _))
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.PleaseMakeSureInternationalizationSettingsAreSetToEnglish, Strings.Ok);
                return false;
            }

            string amountToValidate;
            if (PaymentAmmount != null)
            {
                // Commas and dollar signs are removed before the numeric parse, so "$1,234.50"
                // becomes "1234.50".
                amountToValidate = PaymentAmmount.Replace(",", string.Empty).Replace("$", string.Empty).Trim();
            }
            else
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.PleaseEnterANonzeroClaimAmount, Strings.Ok);
                return false;
            }


            // Like the check above, this parse uses en-US rules.
            if (!float.TryParse(amountToValidate, NumberStyles.Float | NumberStyles.AllowThousands, _enUsCulture, out var amountValue))
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.PleaseEnterAValidClaimAmount, Strings.Ok);
                return false;
            }

            // Any amount whose parsed value is zero is rejected, whatever its written form.
            if (string.IsNullOrEmpty(PaymentAmmount) || amountValue == 0)
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.PleaseEnterANonzeroClaimAmount, Strings.Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new DTO from what is on screen. The date is stored as yyyy-MM-dd, while the
        /// label uses MM/dd/yyyy. The amount is stored with commas and "$" removed, as in
        /// validation.
        /// </summary>
        protected ClaimPreprocessDTO SavePaymentInformation()
        {
            var dateOfService = string.Empty;
            if (SelectedDate != null)
            {
                dateOfService = SelectedDate != null ? SelectedDate.Value.ToString("yyyy-MM-dd") : string.Empty;
            }


            var claimPPDTO = new ClaimPreprocessDTO
            {
                DateOfService = dateOfService,
            };
            claimPPDTO.ProviderName = string.IsNullOrEmpty(ProviderLabel) ? string.Empty : ProviderLabel;
            claimPPDTO.PayToName = string.IsNullOrEmpty(ProviderLabel) ? string.Empty : ProviderLabel;
            // The payee id is kept only when a provider label is present, so id and name are
            // stored together or not at all.
            claimPPDTO.PayToId = string.IsNullOrEmpty(ProviderLabel) ? string.Empty : _payeeId;
            claimPPDTO.ClaimAmount = string.IsNullOrEmpty(PaymentAmmount)
                ? string.Empty
                : PaymentAmmount.Replace(",", string.Empty).Replace("$", string.Empty).Trim();
            // When editing, the fields this page doesn't show (service, ids, description, docs,
            // memo) are copied from the loaded claim. For a new claim they are empty strings,
            // false or null.
            claimPPDTO.ServiceForName = _isEditing && !string.IsNullOrEmpty(NewClaim?.ServiceForName) ? NewClaim?.ServiceForName : string.Empty; 
            claimPPDTO.ServiceFor = _isEditing && !string.IsNullOrEmpty(NewClaim?.ServiceFor) ? NewClaim?.ServiceFor : string.Empty;
            claimPPDTO.ServiceTypeName = _isEditing && !string.IsNullOrEmpty(NewClaim?.ServiceTypeName) ? NewClaim?.ServiceTypeName : string.Empty; 
            claimPPDTO.ServiceTypeId = _isEditing && !string.IsNullOrEmpty(NewClaim?.ServiceTypeId) ? NewClaim?.ServiceTypeId : string.Empty;
            claimPPDTO.ClaimId = _isEditing ? NewClaim?.ClaimId : string.Empty;
            claimPPDTO.ChargeId = _isEditing ? NewClaim?.ChargeId : string.Empty;
            claimPPDTO.ClaimIdDecoded = _isEditing ? NewClaim?.ClaimIdDecoded : string.Empty;
            claimPPDTO.Description = _isEditing && !string.IsNullOrEmpty(NewClaim?.Description) ? NewClaim?.Description : string.Empty; 
            claimPPDTO.NeedsDocs = _isEditing && NewClaim?.NeedsDocs == true;
            claimPPDTO.LegalText = _isEditing && !string.IsNullOrEmpty(NewClaim?.LegalText) ? NewClaim?.LegalText : string.Empty;
            claimPPDTO.ClaimDocs = _isEditing ? NewClaim?.ClaimDocs : null;
            claimPPDTO.AccountInvoiceNumber = _isEditing ? NewClaim?.AccountInvoiceNumber : string.Empty;
            claimPPDTO.CheckMemo = _isEditing ? NewClaim?.CheckMemo : string.Empty;
            return claimPPDTO;
        }
    }
}
