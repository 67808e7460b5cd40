/*
 * Shows one claim's details and, on submit, sends it to the claim service for processing as a
 * single payment, either to the user or to the claim's provider. All claim data is read from, and
 * partly written back to, the claim service's ClaimDetails, which must be loaded before
 * construction. Submit resolves the service-for id, then builds a preprocess request with the date
 * in yyyy-MM-dd form. On success the user returns two pages back; on any failure they are moved to
 * the dashboard.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.ViewModel.Shared;
using Xamarin.Forms;


namespace EvroRa.ViewModel
{
    /// <summary>
    /// Pay Claim View Model (Unifier)
    /// </summary>
    public class PayClaimViewModel : AppViewModel
    {
        /// <summary>
        /// Indicates if the payment is for self a reinbursement. Otherwise, the payment is made to a provider
        /// </summary>
        private readonly bool _isPaySelf;

        /// <summary>
        /// Claim service
        /// </summary>
        private readonly IClaimService _claimService;

        /// <summary>
        /// Account service
        /// </summary>
        private readonly IAccountService _accountService;

        #region Analytics
        protected override PageName PageName => PageName.PayClaim;
        #endregion

        #region Properties

        private string _decodedClaimId;

        public string DecodedClaimId { get => _decodedClaimId; set => SetProperty(ref _decodedClaimId, value); }

        private string _providerName;

        public string ProviderName { get => _providerName; set => SetProperty(ref _providerName, value); }

        private string _dateOfService;

        public string DateOfService { get => _dateOfService; set => SetProperty(ref _dateOfService, value); }

        private string _claimAmount;

        public string ClaimAmount { get => _claimAmount; set => SetProperty(ref _claimAmount, value); }

        private string _payTo;

        public string PayTo { get => _payTo; set => SetProperty(ref _payTo, value); }

        /// <summary>
        /// Looks up the prefill ServiceFors entry whose name equals the trimmed ServiceForName,
        /// case-sensitively, and writes its Id into ClaimDetails.ServiceFor; when nothing matches,
        /// null is written. An empty or null name leaves ServiceFor unchanged.
        /// </summary>
        public void GetMember()
        {
            if (!string.IsNullOrEmpty(_claimService.ClaimDetails.ServiceForName))
            {
                _claimService.ClaimDetails.ServiceFor = _claimService.ClaimPrefillData.ServiceFors.FirstOrDefault(c => c.ServiceForName.Equals(_claimService.ClaimDetails.ServiceForName.Trim()))?.Id;
            }
        }


        #endregion

        #region Commands

        /// <summary>
        ///  Submit Command. Perform submit call
        /// </summary>
        public RelayCommand SubmitCommand { get; private set; }
        #endregion

        #region Command Functions

        /// <summary>
        /// Submit Command. Perform submit call
        /// </summary>
        private async Task Submit()
        {
            // Disabling the command for the whole flow keeps a second tap from sending the claim
            // twice.
            SubmitCommand.CanRun = false;
            ShowMainLoader = true;

            AnalyticsHelper.Track(UserTapped.SubmitPayClaim, PageName);

            DateTime claimDate;

            // DateOfService must be in MM/dd/yyyy form or ParseExact throws; it is sent below
            // reformatted as yyyy-MM-dd.
            claimDate = DateTime.ParseExact(_claimService.ClaimDetails.DateOfService, "MM/dd/yyyy", CultureInfo.InvariantCulture);
            var formatedDateOfService = claimDate;

            // Must run before the request is built, since ServiceFor is read from ClaimDetails
            // right after this call updates it.
            GetMember();

            // PayToId is null when paying self, so only a provider payment names a payee.
            var preProcessRequest = new ClaimPreprocessDTO
            {
                ChargeId = _claimService.ClaimDetails.ChargeId,
                ClaimAmount = _claimService.ClaimDetails.ClaimAmount,
                ClaimId = _claimService.ClaimDetails.ClaimId,
                DateOfService = formatedDateOfService.ToString("yyyy-MM-dd"),
                ServiceFor = _claimService.ClaimDetails.ServiceFor,
                ServiceForName = _claimService.ClaimDetails.ServiceForName,
                ServiceTypeId = _claimService.ClaimDetails.ServiceTypeId,
                ServiceTypeName = _claimService.ClaimDetails.ServiceTypeName,
                PayToId = _isPaySelf ? null : _claimService.ClaimDetails.ProviderId,
                ProviderName = _claimService.ClaimDetails.ProviderName,
                ClaimDocs = _claimService.ClaimDetails.ClaimDocs,
                Description = _claimService.ClaimDetails.Description,
                AccountInvoiceNumber = _claimService.ClaimDetails.AccountInvoiceNumber,
                CheckMemo = _claimService.ClaimDetails.CheckMemo
            };

            var preprocessCommand = new SubmitClaimCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };

            // The CtpProcessing option is passed together with the session identifiers and the
            // claim data.
            ClaimPreprocessDTO processedClaimResponse = await _claimService.SubmitClaim(preprocessCommand, ClaimSubmitOptions.CtpProcessing, preProcessRequest);
            if (processedClaimResponse != null)
            {
                var handleResponse = await HandleResponseAsync(processedClaimResponse);
                if (handleResponse)
                {
                    ShowMainLoader = false;
                    MessagingCenter.Send<object, Tuple<string, bool>>(this, "reloadClaimsList", new Tuple<string, bool>(string.Empty, false));
                    await DisplayAlert(Strings.Success, Strings.PaymentSubmittedSuccessfully, Strings.Ok, new CancellationTokenSource());
                    // Removes the page beneath this one, then pops this one, so the user lands two
                    // pages back; the stack needs at least two pages here.
                    Navigation.Remove(Navigation.NavigationStack[Navigation.NavigationStack.Count() - 2]);
                    await Navigation.PopAsync();
                }
                else
                {
                    ShowMainLoader = false;
                    await DisplayAlert(Strings.Error, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
                    // The dashboard is pushed before this page is removed, so this page does not
                    // stay beneath it.
                    await Navigation.PushAsync<DashboardViewModel>(new BaseTransfer<PageName>(PageName));
                    Navigation.Remove(this);
                }
            }
            else
            {
                // A null response gets the same error handling as a rejected one.
                ShowMainLoader = false;
                await DisplayAlert(Strings.Error, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
                await Navigation.PushAsync<DashboardViewModel>(new BaseTransfer<PageName>(PageName));
                Navigation.Remove(this);
            }

            // Reached on every path, including the ones that have already navigated away.
            ShowMainLoader = false;
            SubmitCommand.CanRun = true;
        }
        #endregion

        #region Ctor
        public PayClaimViewModel(IClaimService claimService, IAccountService accountService, bool isPaySelf)
        {
            _isPaySelf = isPaySelf;
            _claimService = claimService;
            _accountService = accountService;
            SetUpFields();
            SubmitCommand = new RelayCommand(async () => await Submit(), true);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Set up start fields
        /// </summary>
        private void SetUpFields()
        {
            DecodedClaimId = $"#{_claimService.ClaimDetails.ClaimIdDecoded}";
            ProviderName = _claimService.ClaimDetails.ProviderName;
            DateOfService = _claimService.ClaimDetails.DateOfService;
            ClaimAmount = _claimService.ClaimDetails.ClaimAmount;
            // PayTo is display text only, upper-cased from the resource string for the chosen
            // payee type.
            PayTo = _isPaySelf ? Strings.ReimburseMyself.ToUpper() : Strings.PayProviderLower.ToUpper();
        }
        #endregion
    }
}
