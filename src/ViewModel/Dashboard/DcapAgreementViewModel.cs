/*
 * Turns one claim from a DcapAgreementDTO into display values for a page, then sends the user
 * forward to signing or back out. The constructor copies the claim fields into bindable string,
 * bool and Color properties. It derives a status label and a status icon from the same raw status
 * string through two separate switch tables. The icon table also sets the text colour and the
 * ClaimCanEdit and Resubmit flags as side effects. ContinueCommand passes the same DTO on to
 * DcapCertificationSignatureViewModel, while CancelCommand asks for confirmation and then pops two
 * pages off the navigation stack.
 */
using System;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.ViewModel.Dashboard
{
    /// <summary>
    /// All display state is filled once, in the constructor, from the DTO it is given. Nothing here
    /// refreshes the properties later, so a changed DTO is not reflected unless a new instance is
    /// built.
    /// </summary>
    public class DcapAgreementViewModel : AppViewModel
    {
        string chargeId;
        /// <summary>
        /// Kept whole so Continue can forward the exact object it received to the signature page,
        /// not a copy rebuilt from the display properties.
        /// </summary>
        DcapAgreementDTO _dcapAgreementDTO;

        string _providerNameLabel;
        public string ProviderNameLabel
        {
            get { return _providerNameLabel; }
            set { SetProperty(ref _providerNameLabel, value); }
        }

        string _claimProviderNameHeader;
        public string ClaimProviderNameHeader
        {
            get { return _claimProviderNameHeader; }
            set { SetProperty(ref _claimProviderNameHeader, value); }
        }

        string _claimIdDecoded;
        public string ClaimIdDecoded
        {
            // The getter builds the text each time it is read: Strings.Claim, a space, then the
            // stored value. The constructor stores "#" plus the decoded id, so a decoded id of 123
            // reads back as the Claim string followed by " #123". If nothing was stored, the null
            // concatenates as empty and only the prefix and space come back.
            get { return Strings.Claim + " " +_claimIdDecoded; }
            set { SetProperty(ref _claimIdDecoded, value); }
        }

        string _claimDate;
        public string ClaimDate
        {
            get { return _claimDate; }
            set { SetProperty(ref _claimDate, value); }
        }

        string _claimProviderName;
        public string ClaimProviderName
        {
            get { return _claimProviderName; }
            set { SetProperty(ref _claimProviderName, value); }
        }

        string _claimServiceFor;
        public string ClaimServiceFor
        {
            get { return _claimServiceFor; }
            set { SetProperty(ref _claimServiceFor, value); }
        }

        string _claimServiceType;
        public string ClaimServiceType
        {
            get { return _claimServiceType; }
            set { SetProperty(ref _claimServiceType, value); }
        }

        string _claimCost;
        public string ClaimCost
        {
            get { return _claimCost; }
            set { SetProperty(ref _claimCost, value); }
        }

        string _claimStatus;
        public string ClaimStatus
        {
            get { return _claimStatus; }
            set { SetProperty(ref _claimStatus, value); }
        }

        string _claimStatusImage;
        public string ClaimStatusImage
        {
            get { return _claimStatusImage; }
            set { SetProperty(ref _claimStatusImage, value); }
        }

        Color _claimStatusTextColor;
        public Color ClaimStatusTextColor
        {
            get { return _claimStatusTextColor; }
            set { SetProperty(ref _claimStatusTextColor, value); }
        }

        bool _claimNeedDocs;
        public bool ClaimNeedDocs
        {
            get { return _claimNeedDocs; }
            set { SetProperty(ref _claimNeedDocs, value); }
        }

        bool _claimCanEdit;
        public bool ClaimCanEdit
        {
            get { return _claimCanEdit; }
            set { SetProperty(ref _claimCanEdit, value); }
        }

        bool _canCertifyDCAP;
        public bool CanCertifyDCAP
        {
            get { return _canCertifyDCAP; }
            set { SetProperty(ref _canCertifyDCAP, value); }
        }

        bool _resubmit;
        public bool Resubmit
        {
            get { return _resubmit; }
            set { SetProperty(ref _resubmit, value); }
        }

        string _claimDocsCount;
        public string ClaimDocsCount
        {
            get { return _claimDocsCount; }
            set { SetProperty(ref _claimDocsCount, value); }
        }

        int _docsCount;
        public int DocsCount
        {
            get { return _docsCount; }
            set { SetProperty(ref _docsCount, value); }
        }

        string _claimDocName;
        public string ClaimDocName
        {
            get { return _claimDocName; }
            set { SetProperty(ref _claimDocName, value); }
        }

        string _drarorexClaimStatus;
        public string DrarorexClaimStatus
        {
            get { return _drarorexClaimStatus; }
            set { SetProperty(ref _drarorexClaimStatus, value); }
        }

        string _claimSubmittedDate;
        public string ClaimSubmittedDate
        {
            get { return _claimSubmittedDate; }
            set { SetProperty(ref _claimSubmittedDate, value); }
        }

        string _claimPaidAmount;
        public string ClaimPaidAmount
        {
            get { return _claimPaidAmount; }
            set { SetProperty(ref _claimPaidAmount, value); }
        }

        string _claimNotYetPaid;
        public string ClaimNotYetPaid
        {
            get { return _claimNotYetPaid; }
            set { SetProperty(ref _claimNotYetPaid, value); }
        }

        /// <summary>
        /// Both references are taken from the DTO in the constructor and are not replaced
        /// afterwards, because their setters are private.
        /// </summary>
        public ClaimInformationDTO claimInformation { get; private set; }
        public ProviderDetailsDTO providerDetails { get; private set; }

        /// <summary>
        /// Analytics reports this page under the DocumentViewer page name, not a name of its own.
        /// </summary>
        protected override PageName PageName => Analytics.PageName.DocumentViewer;

        public RelayCommand ContinueCommand { get; private set; }
        public RelayCommand CancelCommand { get; internal set; }

        async System.Threading.Tasks.Task Continue()
        {
            // The command is disabled while the push is awaited, so repeated taps cannot push the
            // signature page more than once. It is enabled again only after the push completes.
            ContinueCommand.CanRun = false;
            await Navigation.PushAsync<DcapCertificationSignatureViewModel>(new
                SetPropertiesParam<DcapAgreementDTO>(_dcapAgreementDTO));
            ContinueCommand.CanRun = true;
        }

        async System.Threading.Tasks.Task Cancel()
        {
            // Disabled for the whole time the alert is open, so a second tap cannot stack another
            // confirmation alert.
            CancelCommand.CanRun = false;
            var canceled = await DisplayAlert(Strings.Alert, Strings.CancelMessage, Strings.Yes, Strings.No,
                                   new System.Threading.CancellationTokenSource());
            // Only a true result from the alert leads to navigation. Any other answer leaves the
            // user on this page with the command enabled again.
            if (canceled)
            {
                //pop-out certify page and claim details page and go back to dashboard
                await Navigation.PopMultipleViewsAsync(2);
            }
            CancelCommand.CanRun = true;
        }

        /// <summary>
        /// Reads dcapAgreementDTO and its ClaimInformationDTO directly, so a null for either throws
        /// before any property is set. The commands are created first, so they exist even though
        /// the page data comes after them.
        /// </summary>
        public DcapAgreementViewModel(string chargeId, DcapAgreementDTO dcapAgreementDTO)
        {
            this.chargeId = chargeId;
            this._dcapAgreementDTO = dcapAgreementDTO;
            ContinueCommand = new RelayCommand(async () => await Continue());
            CancelCommand = new RelayCommand(async () => await Cancel());
            ProviderNameLabel = dcapAgreementDTO.ProviderName;
            claimInformation = dcapAgreementDTO.ClaimInformationDTO;
            providerDetails = dcapAgreementDTO.ProviderDetailsDTO;

            string decodedChargeId = Helpers.DecodeClaims.DecodeClaimId(claimInformation.ChargeId);
            string decodedClaimId = Helpers.DecodeClaims.DecodeClaimId(claimInformation.ClaimId);

            ClaimProviderNameHeader = claimInformation.ProviderName;
            // The "#" is stored here and the ClaimIdDecoded getter adds the Claim prefix. Setting
            // ClaimIdDecoded elsewhere without "#" drops that marker from the shown text.
            ClaimIdDecoded = "#" + decodedClaimId;
            ClaimDate = claimInformation.DateOfService;
            ClaimProviderName = claimInformation.ProviderName;
            ClaimServiceFor = claimInformation.ServiceForName;
            ClaimServiceType = claimInformation.ServiceTypeName;
            // The label and the icon come from the same raw status through two separate tables.
            // For example, "Partially Paid" gives the in-progress label but the ReadyForAction
            // icon, grey text and both flags false. "Closed" gives the paid label, PaidIcon, green
            // text and ClaimCanEdit false.
            ClaimStatus = GetClaimStatusGroup(claimInformation.ClaimStatus);
            // This call must stay in the constructor. It is what sets ClaimStatusTextColor,
            // ClaimCanEdit and Resubmit, and no other code here assigns them.
            ClaimStatusImage = SetClaimStatusImage(claimInformation.ClaimStatus);
            // Keeps the untranslated status string next to the grouped label, for uses that need
            // the exact value.
            DrarorexClaimStatus = claimInformation.ClaimStatus;
            ClaimNeedDocs = claimInformation.NeedsDocs;
            ClaimSubmittedDate = claimInformation.SubmitDate;
            ClaimServiceType = claimInformation.ServiceTypeName;
            ClaimCost = claimInformation.ClaimAmount;
            // Only null is replaced with "$0.00". An empty string or any other value from the DTO
            // passes through unchanged.
            ClaimPaidAmount = claimInformation.PaidAmount == null ? "$0.00" : claimInformation.PaidAmount;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Paid by prior Administrator" and "Paid By
        /// Other" each match only that spelling. A status added here must also be added to
        /// GetClaimStatusGroup, or the icon and the label text will disagree. An unknown or null status
        /// falls to default. It then returns an empty string, leaves the colour at its default and
        /// keeps both flags unchanged.
        /// </summary>
        private string SetClaimStatusImage(string status)
        {
            // Stays empty when no case matches, which is the value the default branch returns.
            string statusImage = string.Empty;
            switch (status)
            {
                // Documents-needed statuses are the only ones that set Resubmit to true, and they
                // also lock editing.
                case "Pending, Documents Needed":
                case "Paid, Documents Needed":
                    statusImage = Images.TakeActionIcon;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    ClaimCanEdit = false;
                    Resubmit = true;
                    break;
                // These two are red like the other incomplete statuses but, unlike most of them,
                // leave the claim editable.
                case "Filing Cabinet":
                case "Ineligible, Repayment Required":
                    statusImage = Images.IncompleteIcon;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    ClaimCanEdit = true;
                    Resubmit = false;
                    break;
                // Final incomplete outcomes are shown as incomplete in red, with neither editing
                // nor resubmitting allowed.
                case "Returned Claim Form":
                case "Reimbursement Voided":
                case "Ineligible":
                case "Voided":
                    statusImage = Images.IncompleteIcon;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    ClaimCanEdit = false;
                    Resubmit = false;
                    break;
                // Settled payments share the paid icon and green text, and none of them allow
                // edits or resubmitting.
                case "Paid":
                case "Paid, Adj Status TBD":
                case "Paid, Documents Not Received, Added to Wages":
                case "Paid by prior Administrator":
                case "Paid By Other":
                    statusImage = Images.PaidIcon;
                    ClaimStatusTextColor = Colors.SynevanDarkGreen;
                    ClaimCanEdit = false;
                    Resubmit = false;
                    break;
                // "Closed" does not assign Resubmit, so it keeps its earlier value. With the
                // constructor as the only caller, that is the bool default of false.
                case "Closed":
                    statusImage = Images.PaidIcon;
                    ClaimStatusTextColor = Colors.SynevanDarkGreen;
                    ClaimCanEdit = false;
                    break;
                // These statuses show the ReadyForAction icon in grey, yet GetClaimStatusGroup labels
                // them as in progress rather than ready for action.
                case "Repayment Received":
                case "Partially Paid":
                    statusImage = Images.ReadyForAction;
                    ClaimStatusTextColor = Colors.SynevanFontColorGrey;
                    ClaimCanEdit = false;
                    Resubmit = false;
                    break;
                // The largest group covers statuses still moving through processing. All of them
                // show the processing icon in grey and lock both edit and resubmit.
                case "Health Plan Adjustment, Repayment Required":
                case "Attached Returned Claim Form":
                case "Processing reimbursement, sent if future funds received":
                case "Under Review":
                case "Approved, Processing Reimbursement":
                case "Approved":
                case "Paid, Under Review":
                case "Partially Approved, Under New Review":
                case "Partially Approved":
                case "Partially Approved, Processing Reimbursement":
                case "Partially Approved, Repayment Required":
                case "Ineligible, Under New Review":
                case "Ineligible, Card Suspended, Repayment Required":
                case "Partial Repayment Received":
                case "Pending, Funds Verification":
                case "Partially Paid, Under Review":
				case "Loaded Awaiting Action":
				case "Approved, processing claim payment":
				case "Processing":
				case "To Be Added to Wages":
				case "To Be Partially Added to Wages":
				case "Ready For Payment to Provider":
				case "Payment Notice Sent to Provider":
				case "Repayment Processing":
                    statusImage = Images.ProcessingIcon;
                    ClaimStatusTextColor = Colors.SynevanFontColorGrey;
                    ClaimCanEdit = false;
                    Resubmit = false;
                    break;
                // Besides "Filing Cabinet", "Ineligible, Repayment Required" and "Ready for
                // Action", this is one of four statuses that set ClaimCanEdit to true.
                case "Not Submitted":
                    statusImage = Images.IncompleteIcon;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    ClaimCanEdit = true;
                    Resubmit = false;
                    break;
                // The spelling with a lowercase "for" is the only one matched. It is also the only
                // status the label table maps to the ready-for-action text.
                case "Ready for Action":
                    statusImage = Images.ReadyForAction;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    ClaimCanEdit = true;
                    Resubmit = false;
                    break;
                default:
                    break;
            }
            return statusImage;
        }

        /// <summary>
        /// Maps a raw status to one of four localized labels: incomplete, in progress, ready for
        /// action or paid. Matching is exact and case-sensitive, and an unknown or null status
        /// returns an empty string. Unlike SetClaimStatusImage, it changes no properties, so
        /// calling it again has no side effects.
        /// </summary>
        private string GetClaimStatusGroup(string status)
        {
            string statusResult = string.Empty;
            switch (status)
            {
                case "Filing Cabinet":
                case "Returned Claim Form":
                case "Reimbursement Voided":
                case "Not Submitted":
                case "Ineligible":
                case "Pending, Documents Needed":
                case "Paid, Documents Needed":
                case "Voided":
                case "Ineligible, Repayment Required":
                    // Every status with a red icon in SetClaimStatusImage, except "Ready for
                    // Action", lands in this incomplete group.
                    statusResult = Strings.ClaimStatusIncomplete;
                    break;
                case "Processing reimbursement, sent if future funds received":
                case "Under Review":
                case "Approved, Processing Reimbursement":
                case "Approved":
                case "Paid, Under Review":
                case "Partially Approved, Repayment Required":
                case "Partially Approved, Under New Review":
                case "Partially Approved":
                case "Partially Approved, Processing Reimbursement":
                case "Ineligible, Under New Review":
                case "Ineligible, Card Suspended, Repayment Required":
                case "Partial Repayment Received":
                case "Pending, Funds Verification":
                case "Partially Paid, Under Review":
				case "Loaded Awaiting Action":
				case "Health Plan Adjustment, Repayment Required":
				case "Attached Returned Claim Form":
				case "Approved, processing claim payment":
				case "Processing":
				case "To Be Added to Wages":
				case "To Be Partially Added to Wages":
				case "Ready For Payment to Provider":
				case "Payment Notice Sent to Provider":
				case "Repayment Processing":
				case "Repayment Received":
                case "Partially Paid":
                    // This group also holds "Repayment Received" and "Partially Paid", which get
                    // the ReadyForAction icon rather than the processing icon.
                    statusResult = Strings.ClaimStatusInProgress;
                    break;
                case "Ready for Action":
                    statusResult = Strings.ClaimStatusReadyForAction;
                    break;
                case "Paid":
                case "Paid, Adj Status TBD":
                case "Paid, Documents Not Received, Added to Wages":
                case "Paid by prior Administrator":
                case "Paid By Other":
                case "Closed":
                    // "Closed" is labelled paid here, to match the PaidIcon and green colour the
                    // image table gives it.
                    statusResult = Strings.ClaimStatusPaid;
                    break;
                default:
                    break;
            }
            return statusResult;
        }
    }
}
