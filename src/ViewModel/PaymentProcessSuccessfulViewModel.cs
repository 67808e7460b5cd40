/*
 * Shows the confirmation after a claim payment goes through and routes the user onward from it.
 * The constructor seeds the claim service's ClaimDetails from the preprocess data, so the DCAP
 * certification flow has a claim to work with before any fetch. It also builds the submitted
 * message and decides whether certification is offered. Opening the claim fetches fresh details
 * and replaces that seed. Going home unsubscribes from "reloadClaimsList", pushes the dashboard
 * and removes this page from the stack.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.ViewModel.Dashboard;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class PaymentProcessSuccessfulViewModel : AppViewModel
    {
        private string _chargeId;
        private string _claimIdLabel;
        private string _claimSubmittedMessage;
        private bool _canCertifyDCAP;

        private readonly IAccountService accountService;
        private readonly IClaimService claimService;

        protected override PageName PageName => PageName.PaymentProcessSuccessful;

        public string ChargeId
        {
            get => _chargeId;
            set => SetProperty(ref _chargeId, value);
        }

        public string ClaimIdLabel
        {
            get => _claimIdLabel;
            set => SetProperty(ref _claimIdLabel, value);
        }

        public string ClaimSubmittedMessage
        {
            get => _claimSubmittedMessage;
            set => SetProperty(ref _claimSubmittedMessage, value);
        }

        public bool CanCertifyDCAP
        {
            get => _canCertifyDCAP;
            set => SetProperty(ref _canCertifyDCAP, value);
        }

        public RelayCommand ClaimDetailCommand { get; private set; }

        public RelayCommand CertifyDCAPFlowCommand { get; private set; }

        public RelayCommand ShowECertifySummaryCommand { get; private set; }

        public RelayCommand HomeCommand { get; private set; }

        /// <summary>
        /// The claimInfo is used three times: to build ClaimDetails, to pick the message, and to
        /// decide CanCertifyDCAP.
        /// </summary>
        public PaymentProcessSuccessfulViewModel(IAccountService accountService, IClaimService claimService, string claimId, ClaimPreprocessDTO claimInfo, string chargeId, string paymentFlowType)
        {
            this.accountService = accountService;

            this.claimService = claimService;
            // Set ClaimDetails from the ClaimInfo claim preprocess object from the ClaimService
            this.claimService.ClaimDetails = TransformClaimPreprocessToClaimInformation(claimInfo);
            // For a claimId of "123" the label reads "#123".
            ClaimIdLabel = "#" + claimId;
            ChargeId = chargeId;
            ClaimSubmittedMessage = Strings.ClaimSubmitedMessage;

            //If it is payroll reimbursement
            if (this.accountService.EmployerSettings.EmployerExperience.ToString() == Enums.SiteType.Payroll.ToString())
            {  //and the claim type was wellness or childcare
                if (claimInfo.ServiceCategoryName.Contains(Strings.WellnessCategory) || claimInfo.ServiceCategoryName.Contains(Strings.ChildcareCategory))
                {   //override the message
                    ClaimSubmittedMessage = Strings.PayrollReimbursementMessage;
                }
            }

            HomeCommand = new RelayCommand(async () => await Home());

            ClaimDetailCommand = new RelayCommand(async () => await ClaimDetail());

            CertifyDCAPFlowCommand = new RelayCommand(async () => await CertifyDCAPFlow());

            ShowECertifySummaryCommand = new RelayCommand(async () => await ShowECertifySummary());

            // All three conditions must hold. The flow title must contain the reimburse-myself
            // title, the category must contain "Dependent Care FSA", and the employer must not
            // have DCAP e-certify disabled. If any one fails, certification stays hidden.
            CanCertifyDCAP = paymentFlowType.Contains(Strings.ReimburseMyselfScreenTitle)
                            && claimInfo.ServiceCategoryName.Contains("Dependent Care FSA") && !this.accountService.EmployerSettings.DisableDcapEcertify;
        }


        /// <summary>
        /// CanRun is false from the start of this navigation until it completes.
        /// </summary>
        private async Task Home()
        {
            HomeCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Home, PageName);
            // The "reloadClaimsList" subscription is dropped before leaving, as OnPop also does.
            // Removing this page below means OnPop may not be the path taken here.
            MessagingCenter.Unsubscribe<object, Tuple<string, bool>>(this, "reloadClaimsList");
            await Navigation.PushAsync<DashboardViewModel>(new Tuple<PageName>(PageName));
            AnalyticsHelper.Track(PageName.Home, PageName);
            // The page is removed only after the dashboard push completes, so Back from the
            // dashboard skips this confirmation.
            Navigation.Remove(this);
            HomeCommand.CanRun = true;
        }

        /// <summary>
        /// The "reloadClaimsList" message is sent with an empty string before the fetch, whatever
        /// the fetch's outcome.
        /// </summary>
        private async Task ClaimDetail()
        {
            ClaimDetailCommand.CanRun = false;
            MessagingCenter.Send<object, string>(this, "reloadClaimsList", string.Empty);

            await GetClaimDetails(ChargeId);

            ClaimDetailCommand.CanRun = true;
        }

        /// <summary>
        /// Missing user or employer values reach the request as null ids through the
        /// null-conditional chains. Only when HandleResponseAsync accepts the response does it
        /// overwrite ClaimDetails and open the details page. Otherwise nothing on this page
        /// changes.
        /// </summary>
        public async Task GetClaimDetails(string chargeId)
        {
            AnalyticsHelper.Track(UserTapped.Claim, PageName);

            var request = new ClaimCommand
            {
                chargeId = chargeId,
                employeeId = accountService.CurrentUser?.SelectedEmployer?.EmployeeID,
                sessionId = accountService.CurrentUser?.SessionID
            };

            var response = await claimService.FetchClaimDetails(request);
            var isValidResponse = await HandleResponseAsync(response);
            if (isValidResponse)
            {
                claimService.ClaimDetails = response;
                await Navigation.PushAsync<ClaimDetailsViewModel>();
                AnalyticsHelper.Track(PageName.ClaimDetails, PageName);
            }
        }

        public override void OnPop(bool modal)
        {
            // Unsubscribing the listener below because it's no longer required.
            base.OnPop(modal);
            MessagingCenter.Unsubscribe<object, Tuple<string, bool>>(this, "reloadClaimsList");
        }

        private async Task ShowECertifySummary()
        {
            // The alert has no title and is given a fresh, never-cancelled token source.
            await DisplayAlert(null, Strings.ECertifySummary, Strings.Ok, new CancellationTokenSource());
        }

        private async Task CertifyDCAPFlow()
        {
            CertifyDCAPFlowCommand.CanRun = false;

            // The provider name falls back to an empty string. The full ClaimDetails object
            // travels with it as the third tuple item.
            await Navigation.PushAsync<DcapCertificationDetailsViewModel>(new Tuple<string, string, ClaimInformationDTO>(claimService.ClaimDetails.ChargeId,
                claimService.ClaimDetails?.ProviderName ?? "", claimService.ClaimDetails));

            CertifyDCAPFlowCommand.CanRun = true;
        }

        /// <summary>
        /// Copies the preprocess fields one for one, with three exceptions. SubmitDate is today's
        /// local date formatted month/day/four-digit year. DocAttached is always false and
        /// ProviderId always null. The preprocess Status maps to ClaimStatus.
        /// </summary>
        private ClaimInformationDTO TransformClaimPreprocessToClaimInformation(ClaimPreprocessDTO claimPreprocessDTO)
        {
            ClaimInformationDTO claimInformationDTO = new ClaimInformationDTO();

            claimInformationDTO.ChargeId = claimPreprocessDTO.ChargeId;
            claimInformationDTO.PaidAmount = claimPreprocessDTO.PaidAmount;
            claimInformationDTO.ProviderName = claimPreprocessDTO.ProviderName;
            claimInformationDTO.ServiceFor = claimPreprocessDTO.ServiceFor;
            claimInformationDTO.ServiceForName = claimPreprocessDTO.ServiceForName;
            claimInformationDTO.ServiceTypeId = claimPreprocessDTO.ServiceTypeId;
            claimInformationDTO.ServiceTypeName = claimPreprocessDTO.ServiceTypeName;
            claimInformationDTO.SubmitDate = DateTime.Now.ToString("MM/dd/yyyy");
            claimInformationDTO.ClaimAmount = claimPreprocessDTO.ClaimAmount;
            claimInformationDTO.ClaimId = claimPreprocessDTO.ClaimId;
            claimInformationDTO.NeedsDocs = claimPreprocessDTO.NeedsDocs;
            claimInformationDTO.DocAttached = false;
            claimInformationDTO.ProviderId = null;
            claimInformationDTO.ClaimIdDecoded = claimPreprocessDTO.ClaimIdDecoded;
            claimInformationDTO.DateOfService = claimPreprocessDTO.DateOfService;
            claimInformationDTO.ClaimStatus = claimPreprocessDTO.Status;

            return claimInformationDTO;
        }
    }
}
