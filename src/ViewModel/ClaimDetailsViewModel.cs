/*
 * Shows one claim from the claim service's ClaimDetails. On construction it copies the claim's
 * fields into bindable properties and maps the raw status code to a group label, an icon, a colour
 * and the set of actions offered. It then asks the service for service types, which decide DCAP
 * certification, and for the attached documents, which are written to temp files and listed. The
 * edit command opens an action sheet, and the chosen text is routed to the delete, edit, submit,
 * pay-provider, reimburse or document-upload handler; edit, delete and submit each first build a
 * ClaimPreprocessDTO and run a preprocess call. Files and photos the user adds go both into the
 * displayed list and into DocumentsToBeUploaded, capped at MaxDocuments, and are sent through
 * UploadService. MessagingCenter handlers are re-registered after each successful load and removed
 * when the page is popped.
 */
using Akavache;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.Dependencies;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;
using EvroRa.Services.Interface;
using EvroRa.ViewModel.Dashboard;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace EvroRa.ViewModel
{
    public class ClaimDetailsViewModel : ClaimViewModelBase
    {
        #region Properties

        /// <summary>
        /// Milliseconds waited before showing the size or error alert after a picked document or
        /// photo has been processed.
        /// </summary>
        private const int TimeDelay = 1000;
        /// <summary>
        /// Set by PrepareClaimPreprocess from whether the preprocess response carried a PayToId,
        /// and handed to the first payment step when editing.
        /// </summary>
        private bool _isPayProvider;
        private string _claimProviderNameHeader;
        /// <summary>
        /// Holds the id exactly as set, which SetClaimDetailsAsync prefixes with "#"; the public
        /// getter adds the localized Claim word in front.
        /// </summary>
        private string _claimIdDecoded;
        private string _claimDate;
        private string _claimProviderName;
        private string _claimServiceFor;
        private string _claimServiceType;
        private string _claimCost;
        private string _claimStatus;
        private string _claimStatusImage;
        private Color _claimStatusTextColor;
        private bool _claimNeedDocs;
        private bool _claimCanEdit;
        private bool _canCertifyDCAP;
        private bool _canAddMoreDocuments;
        private bool _canUploadDocuments;
        private bool _resubmit;
        private string _claimDocsCount;
        /// <summary>
        /// Backing field of DocsCount. SetClaimDetailsAsync counts into a local variable of the
        /// same name and then assigns DocsCount, so this field changes only through that property.
        /// </summary>
        private int _docsCount;
        private string _claimDocName;
        private string _drarorexClaimStatus;
        private string _claimSubmittedDate;
        private string _claimPaidAmount;
        private string _claimNotYetPaid;
        private bool _isFetchingDocuments;
        private string _claimAccountInvoiceNumber;
        private bool _isAccountInvoiceNumberVisible;
        /// <summary>
        /// Upper limit on the number of entries in ClaimDocsList. It drives CanAddMoreDocuments and
        /// the checks in both the document and the photo add paths.
        /// </summary>
        private const int MaxDocuments = 5;
        /// <summary>
        /// Set to true only in SetClaimStatusImage, for the ready-for-action status. When true,
        /// EditClaim shows the account-specific payment buttons instead of the sheet chosen by
        /// EditOptions.
        /// </summary>
        private bool _readyForAction;
        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;
        private readonly IImageService _imageService;
        /// <summary>
        /// Built directly from the two services rather than resolved, so it shares their
        /// ClaimDetails and CurrentUser state.
        /// </summary>
        private readonly IUploadService _uploadService;

        protected override PageName PageName => PageName.ClaimDetails;
        /// <summary>
        /// Built by SetClaimPreprocessData and completed by PrepareClaimPreprocess. Edit, delete
        /// and submit all send this same object to the claim service, so it has to be prepared
        /// before each of those calls.
        /// </summary>
        private ClaimPreprocessDTO PrepareClaimProcess { get; set; }
        public string ClaimProviderNameHeader { get => _claimProviderNameHeader; set => SetProperty(ref _claimProviderNameHeader, value); }
        /// <summary>
        /// Getter and setter are not symmetric: after setting "#123", the getter returns the
        /// localized Claim word, a space and "#123". This composed text is also the name passed to
        /// the image resizer.
        /// </summary>
        public string ClaimIdDecoded { get => Resources.Strings.Claim + " " + _claimIdDecoded; set => SetProperty(ref _claimIdDecoded, value); }
        public string ClaimDate { get => _claimDate; set => SetProperty(ref _claimDate, value); }
        public string ClaimProviderName { get => _claimProviderName; set => SetProperty(ref _claimProviderName, value); }
        public string ClaimServiceFor { get => _claimServiceFor; set => SetProperty(ref _claimServiceFor, value); }
        public string ClaimServiceType { get => _claimServiceType; set => SetProperty(ref _claimServiceType, value); }
        public string ClaimCost { get => _claimCost; set => SetProperty(ref _claimCost, value); }
        public string ClaimStatus { get => _claimStatus; set => SetProperty(ref _claimStatus, value); }
        public string ClaimStatusImage { get => _claimStatusImage; set => SetProperty(ref _claimStatusImage, value); }
        public Color ClaimStatusTextColor { get => _claimStatusTextColor; set => SetProperty(ref _claimStatusTextColor, value); }
        public bool ClaimNeedDocs { get => _claimNeedDocs; set => SetProperty(ref _claimNeedDocs, value); }
        public bool ClaimCanEdit { get => _claimCanEdit; set => SetProperty(ref _claimCanEdit, value); }
        public bool CanCertifyDCAP { get => _canCertifyDCAP; set => SetProperty(ref _canCertifyDCAP, value); }
        public bool CanAddMoreDocuments { get => _canAddMoreDocuments; set => SetProperty(ref _canAddMoreDocuments, value); }
        public bool CanUploadDocuments { get => _canUploadDocuments; set => SetProperty(ref _canUploadDocuments, value); }
        public bool Resubmit { get => _resubmit; set => SetProperty(ref _resubmit, value); }
        public string ClaimDocsCount { get => _claimDocsCount; set => SetProperty(ref _claimDocsCount, value); }
        public int DocsCount { get => _docsCount; set => SetProperty(ref _docsCount, value); }
        public string ClaimDocName { get => _claimDocName; set => SetProperty(ref _claimDocName, value); }
        public string DrarorexClaimStatus { get => _drarorexClaimStatus; set => SetProperty(ref _drarorexClaimStatus, value); }
        public string ClaimSubmittedDate { get => _claimSubmittedDate; set => SetProperty(ref _claimSubmittedDate, value); }
        public string ClaimPaidAmount { get => _claimPaidAmount; set => SetProperty(ref _claimPaidAmount, value); }
        public string ClaimNotYetPaid { get => _claimNotYetPaid; set => SetProperty(ref _claimNotYetPaid, value); }
        public bool IsFetchingDocuments { get => _isFetchingDocuments; set => SetProperty(ref _isFetchingDocuments, value); }

        /// <summary>
        /// The visibility flag is only ever switched on here, and only when ClaimStatus already
        /// holds the Paid group text. SetClaimDetailsAsync assigns ClaimStatus before this
        /// property, so the check sees the current status.
        /// </summary>
        public string ClaimAccountInvoiceNumber
        {
            get { return _claimAccountInvoiceNumber; }
            set
            {
                SetProperty(ref _claimAccountInvoiceNumber, value);
                if (!string.IsNullOrEmpty(_claimAccountInvoiceNumber) && Strings.ClaimStatusPaid.Equals(ClaimStatus))
                {
                    IsAccountInvoiceNumberVisible = true;
                }
            }
        }

        public bool IsAccountInvoiceNumberVisible { get => _isAccountInvoiceNumberVisible; set => SetProperty(ref _isAccountInvoiceNumberVisible, value); }


        private ObservableCollection<ClaimDocument> _claimDocsList;
        /// <summary>
        /// Holds "AddDocuments" or "All" as chosen by SetClaimStatusImage; EditClaim switches on it
        /// when the claim is not ready for action.
        /// </summary>
        private string EditOptions { get; set; }
        /// <summary>
        /// True until the attachment action sheet has been shown once, so the documents warning is
        /// passed to ShowAttachmentActionSheet only on the first open.
        /// </summary>
        private bool _showDocumentsWarning { get; set; }

        public ObservableCollection<ClaimDocument> ClaimDocsList
        {
            get { return _claimDocsList; }
            set
            {
                SetProperty(ref _claimDocsList, value);
            }
        }

        private bool _isDocumentUploadEnabled;
        public bool IsDocumentUploadEnabled
        {
            get { return _isDocumentUploadEnabled; }
            set { SetProperty(ref _isDocumentUploadEnabled, value); }
        }
        #endregion
        #region Command

        public RelayCommand EditClaimCommand { get; private set; }

        /// <summary>
        /// The command stays disabled while the sheet and the chosen action run, so repeated taps
        /// cannot stack several sheets. For "AddDocuments" the sheet appears only when upload is
        /// allowed. For "All" it offers Edit, Submit and Delete. Any other EditOptions value shows
        /// nothing and just re-enables the command.
        /// </summary>
        private async Task EditClaim()
        {
            EditClaimCommand.CanRun = false;
            CancellationTokenSource source = new CancellationTokenSource();
            CancellationToken token = source.Token;

            // The token source is placed in the static Keys.actionSheetCancellationTokenSource, so
            // the open sheet can be cancelled from outside this view model.
            Keys.actionSheetCancellationTokenSource = source;

            if (!_readyForAction)
            {
                switch (EditOptions)
                {
                    case ("AddDocuments"):

                        // Either flag is enough: the claim's CanUploadDocumentation alone opens
                        // the sheet even when the employer setting has disabled document upload.
                        if (IsDocumentUploadEnabled || _claimService.ClaimDetails.CanUploadDocumentation)
                        {
                            string actionReq = await Dialogs.ActionSheetAsync(Strings.ActionReqMessage, Strings.Cancel, null, token, Strings.SubmitDocuments);
                            await SelectedEditAction(actionReq);
                        }
                        break;

                    case ("All"):

                        // Delete is passed as the destructive button and Edit and Submit as the
                        // ordinary ones; the returned text is matched in SelectedEditAction.
                        string action = await Dialogs.ActionSheetAsync(Strings.ActionReqMessage, Strings.Cancel, Strings.Delete, token, Strings.Edit, Strings.Submit);
                        await SelectedEditAction(action);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // The ready-for-action sheet takes its buttons from AppHelper for the current
                // account and is shown without a cancellation token.
                string editMessage = await Dialogs.ActionSheetAsync(Strings.ActionReqMessage, Strings.Cancel, null, null, AppHelper.GetClaimsActionButtons(_accountService));

                await SelectedEditAction(editMessage);
            }
            EditClaimCommand.CanRun = true;
        }

        /// <summary>
        /// Matches the sheet result against fixed English texts. Cancel, a null result or any text
        /// not listed here falls through and does nothing.
        /// </summary>
        private async Task SelectedEditAction(string editAction)
        {
            switch (editAction)
            {
                case "Delete":
                    await OnDeleteClaimClicked();
                    break;
                case "Edit":
                    await OnEditClaimClicked();
                    break;
                case "Submit":
                    await OnSubmitClaimClicked();
                    break;
                case "Pay Provider":
                    await PayToProvider();
                    break;
                case "Reimburse Myself":
                    await ReimburseMyself();
                    break;
                case "Submit documents":
                    await OnAddDocumentationClicked();
                    break;
            }
        }

        private async Task ReimburseMyself()
        {
            AnalyticsHelper.Track(UserTapped.ReimburseMyself, PageName);
            await GoToPayClaim(true, PageName);
        }

        /// <summary>
        /// Without a provider id it waits 250 ms and shows the provider error instead of
        /// navigating. Otherwise it opens the provider update page with a tuple of the provider id
        /// and false.
        /// </summary>
        private async Task PayToProvider()
        {
            AnalyticsHelper.Track(UserTapped.PayProvider, PageName);
            if (_claimService?.ClaimDetails?.ProviderId == null)
            {
                await Task.Delay(250);
                ShowError(Strings.ProviderError);
                return;
            }
            await Navigation.PushAsync<UpdateProviderViewModel>((_claimService.ClaimDetails.ProviderId, false));
            AnalyticsHelper.Track(PageName.UpdateProvider, PageName);
        }

        public RelayCommand GoToPaymentProcessCommand { get; private set; }

        private void GoToPaymentProcess()
        {
            GoToPaymentProcessCommand.CanRun = false;

            GoToPaymentProcessCommand.CanRun = true;
        }

        public RelayCommand<string> SelectedClaimDocCommand { get; private set; }

        /// <summary>
        /// Chooses the PDF viewer for paths ending in ".pdf" in any case, and the document viewer
        /// otherwise. Both get the same tuple: the charge id, then the path in the second slot when
        /// it is 5 characters or shorter, otherwise in the third slot with the second left empty.
        /// For example, "/tmp/a.png" is sent as (chargeId, "", "/tmp/a.png"). imagePath must not be
        /// null, since EndsWith is called on it directly.
        /// </summary>
        private async Task SelectedClaimDoc(string imagePath)
        {
            SelectedClaimDocCommand.CanRun = false;
            if (!imagePath.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                await Navigation.PushAsync<DocumentViewerViewModel>((_claimService.ClaimDetails.ChargeId, imagePath.Length > 5 ? "" : imagePath, imagePath.Length > 5 ? imagePath : ""));
                AnalyticsHelper.Track(PageName.DocumentViewer, PageName);
            }
            else
            {
                await Navigation.PushAsync<PDFViewerViewModel>((_claimService.ClaimDetails.ChargeId, imagePath.Length > 5 ? "" : imagePath, imagePath.Length > 5 ? imagePath : ""));
            }
            SelectedClaimDocCommand.CanRun = true;
        }

        public RelayCommand CertifyDCAPFlowCommand { get; private set; }

        /// <summary>
        /// Opens the DCAP certification page only once storage read permission is granted; if it is
        /// refused, nothing is shown. The provider name falls back to an empty string.
        /// </summary>
        private async Task CertifyDCAPFlow()
        {
            CertifyDCAPFlowCommand.CanRun = false;
            if (await CheckRuntimeStoragePermissionsAsync())
            {
                await Navigation.PushAsync<DcapCertificationDetailsViewModel>
                    ((_claimService.ClaimDetails.ChargeId, _claimService.ClaimDetails?.ProviderName ?? "", _claimService.ClaimDetails));
            }
            CertifyDCAPFlowCommand.CanRun = true;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Reads ClaimDetails and EmployerSettings at once, so both must already be set on the
        /// services when this view model is created; ClaimDetails is dereferenced here without a
        /// null check.
        /// </summary>
        public ClaimDetailsViewModel(IClaimService claimService, IAccountService accountService, IFeatureFlagManager featureFlagManager)
        {
            _claimService = claimService;
            _accountService = accountService;
            _imageService = DependencyService.Get<IImageService>();
            _uploadService = new UploadService(_accountService, _claimService);
            FeatureFlagManager = featureFlagManager;
            _showDocumentsWarning = true;
            // After the first run of this command the warning flag is cleared, so later opens of
            // the attachment sheet skip the documents warning.
            ShowAttachmentActionSheetCommand = new RelayCommand(async () =>
            {
                await ShowAttachmentActionSheet(_accountService, _showDocumentsWarning);
                _showDocumentsWarning = false;
            });

            AttachDocumentCommand = new RelayCommand<AttachmentAction>(async (AttachmentAction attachmentAction) => await AttachDocument(attachmentAction));

            EditClaimCommand = new RelayCommand(async () => await EditClaim());

            SelectedClaimDocCommand = new RelayCommand<string>(async (arg) => await SelectedClaimDoc(arg));

            CertifyDCAPFlowCommand = new RelayCommand(async () => await CertifyDCAPFlow());

            // Upload is enabled only when the employer has not disabled document upload and the
            // claim accepts documentation; CanUploadDocuments reflects the claim flag alone.
            IsDocumentUploadEnabled = !_accountService.EmployerSettings.DisableDocumentUpload && claimService.ClaimDetails.CanUploadDocumentation;

            CanUploadDocuments = claimService.ClaimDetails.CanUploadDocumentation;

            // The load is started without being awaited, so the constructor returns while service
            // types and documents are still being fetched; ShowMainLoader and IsFetchingDocuments
            // report that progress.
            SetClaimDetailsAsync();
        }

        #endregion


        /// <summary>
        /// Removing the MessagingCenter handlers here stops refresh and image messages from
        /// reaching this view model once its page has been popped.
        /// </summary>
        public override void OnPop(bool modal)
        {
            base.OnPop(modal);
            UnSubscribeEvents();


        }

        /// <summary>
        /// RefreshClaimDetails reloads the whole claim. Both image messages feed OnPhotoReceived,
        /// and the receipt one passes isReceipt true so each entry is downloaded as a URL first.
        /// The two image subscriptions are registered with Application.Current as the subscriber,
        /// not with this instance.
        /// </summary>
        private void SubscribeEvents()
        {
            MessagingCenter.Subscribe<object>(this, MessageCenter.RefreshClaimDetails, async (sender) => await SetClaimDetailsAsync());
            MessagingCenter.Subscribe<App, List<string>>(Application.Current, MessageCenter.MessageImagesSelected, async (s, images) => await OnPhotoReceived(images));
            MessagingCenter.Subscribe<AppViewModel, List<string>>(Application.Current, MessageCenter.AttachedReceiptImages, async (sender, arg) => await OnPhotoReceived(arg, true));
        }

        /// <summary>
        /// Called right before every SubscribeEvents, so a reload does not register the same
        /// handlers a second time.
        /// </summary>
        private void UnSubscribeEvents()
        {
            MessagingCenter.Unsubscribe<object>(this, MessageCenter.RefreshClaimDetails);
            MessagingCenter.Unsubscribe<App, List<string>>(Application.Current, MessageCenter.MessageImagesSelected);
            MessagingCenter.Unsubscribe<AppViewModel, List<string>>(Application.Current, MessageCenter.AttachedReceiptImages);
        }

        /// <summary>
        /// Documents the user has added since the last successful upload. They are also shown in
        /// ClaimDocsList, but documents fetched from the server are never put here. UploadDocuments
        /// clears this list when an upload succeeds.
        /// </summary>
        public List<ClaimDocument> DocumentsToBeUploaded { get; set; } = new List<ClaimDocument>();

        /// <summary>
        /// Without ClaimDetails it only turns the main loader on. Otherwise it fills the display
        /// properties, queries service types to decide DCAP certification, fetches the documents,
        /// rebuilds ClaimDocsList from them and re-registers message handlers. Because
        /// ClaimDocsList is replaced, documents added locally but not yet uploaded drop out of the
        /// list while staying in DocumentsToBeUploaded.
        /// </summary>
        private async Task SetClaimDetailsAsync()
        {
            if (_claimService.ClaimDetails != null)
            {
                var chargeId = DecodeClaims.DecodeClaimId(_claimService.ClaimDetails.ChargeId);
                var claimId = DecodeClaims.DecodeClaimId(_claimService.ClaimDetails.ClaimId);

                ClaimProviderNameHeader = _claimService.ClaimDetails.ProviderName;
                ClaimIdDecoded = "#" + claimId;
                ClaimDate = _claimService.ClaimDetails.DateOfService;
                ClaimProviderName = _claimService.ClaimDetails.ProviderName;
                ClaimServiceFor = _claimService.ClaimDetails.ServiceForName;
                ClaimServiceType = _claimService.ClaimDetails.ServiceTypeName;
                // ClaimStatus has to be set before ClaimAccountInvoiceNumber below, whose setter
                // compares it with the Paid group text.
                ClaimStatus = GetClaimStatusGroup(_claimService.ClaimDetails.ClaimStatus);
                // Besides returning the icon, this call sets ClaimCanEdit, EditOptions, Resubmit
                // and the status text colour, and may set _readyForAction.
                ClaimStatusImage = SetClaimStatusImage(_claimService.ClaimDetails.ClaimStatus);
                DrarorexClaimStatus = _claimService.ClaimDetails.ClaimStatus;
                ClaimNeedDocs = _claimService.ClaimDetails.NeedsDocs;
                ClaimSubmittedDate = _claimService.ClaimDetails.SubmitDate;
                ClaimServiceType = _claimService.ClaimDetails.ServiceTypeName;
                ClaimCost = _claimService.ClaimDetails.ClaimAmount;
                // A missing paid amount is shown as "$0.00", which CalculateUnpaidAmount treats as
                // nothing paid.
                ClaimPaidAmount = _claimService.ClaimDetails.PaidAmount == null ? "$0.00" : _claimService.ClaimDetails.PaidAmount;
                // Example: cost "$100.00" and paid "$40.00" give "$60", because the difference is
                // formatted without fixed decimals. An empty cost leaves this text empty.
                ClaimNotYetPaid = String.IsNullOrEmpty(ClaimCost) ? string.Empty : $"${CalculateUnpaidAmount(ClaimCost, ClaimPaidAmount)}";
                ClaimAccountInvoiceNumber = _claimService.ClaimDetails.AccountInvoiceNumber;

                // DateOfService must arrive as MM/dd/yyyy and is sent as yyyy-MM-dd; ParseExact
                // throws a FormatException for any other format.
                ServiceTypeCommand serviceTypeCommand = new ServiceTypeCommand
                {
                    DateOfService = DateTime.ParseExact(_claimService.ClaimDetails.DateOfService, "MM/dd/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd"),
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID
                };

                var serviceType = await _claimService.ServiceTypes(serviceTypeCommand);

                // True only when some returned type's trimmed name contains the claim's service
                // type name and its section name contains "Dependent Care FSA", and the employer
                // settings exist with DisableDcapEcertify false. When EmployerSettings is null,
                // the "is false" test yields false.
                CanCertifyDCAP = serviceType.Types.Any(type => type.Name.Trim().Contains(_claimService.ClaimDetails.ServiceTypeName) && type.SectionName.Contains("Dependent Care FSA")) && _accountService.EmployerSettings?.DisableDcapEcertify is false;

                // Documents are requested by the decoded charge id converted to a long, not by the
                // claim id; Convert.ToInt64 throws if the decoded text is not numeric.
                FetchClaimDocumentsCommand fetchClaimDocumentsCommand = new FetchClaimDocumentsCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                    ClaimId = Convert.ToInt64(chargeId)
                };


                // IsFetchingDocuments is set true only around the fetch call, so any spinner bound
                // to it covers only the document request.
                IsFetchingDocuments = true;
                var claimDocumentList = await _claimService.FetchClaimDocuments(fetchClaimDocumentsCommand);
                IsFetchingDocuments = false;

                var _docsCount = 0;

                if (claimDocumentList != null)
                {
                    // Entries whose Value is null are skipped in the total. For example, lists of
                    // 2 and 1 plus one null entry give 3.
                    _docsCount = claimDocumentList.Where(p => p.Value != null).Sum(item => item.Value.Count);
                }

                // Because null values are filtered out before the loop, only an entry holding an
                // empty list marks the documents as unreachable. One alert is shown after the
                // loop, however many entries are empty.
                bool isDocUnreachable = false;

                ClaimDocsList = new ObservableCollection<ClaimDocument>();
                ClaimDocsCount = string.Format(Strings.DocumentsCounter, _docsCount);
                DocsCount = _docsCount;

                if (claimDocumentList != null && claimDocumentList.Count > 0)
                {

                    foreach (var claimDocument in claimDocumentList.Where(p => p.Value != null).Select(claimDocument => claimDocument.Value))
                    {
                        if (claimDocument is not null && claimDocument.Count > 0)
                        {
                            foreach (var document in claimDocument)
                            {
                                // Each document's bytes are written to a new randomly named file
                                // in the temp folder with the document's own extension. The
                                // ClaimDocument then wraps a File built from that path and the
                                // same bytes.
                                var filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + document.FileExtension);
                                System.IO.File.WriteAllBytes(filePath, document.DocumentBytes);
                                var file = EvroRa.Common.File.FromData(filePath, document.DocumentBytes);
                                var docs = new ClaimDocument(file);
                                ClaimDocsList.Add(docs);
                            }
                        }
                        else
                        {
                            isDocUnreachable = true;
                        }
                    }
                }
                if (isDocUnreachable)
                    await DisplayAlert(null, Strings.ClaimDocumentsUnreachable, Strings.Ok, new CancellationTokenSource());
                // Computed from the documents just fetched; the photo and document handlers
                // recompute it as items are added.
                CanAddMoreDocuments = ClaimDocsList.Count < MaxDocuments;

                // Unsubscribing first keeps a single set of handlers even though this method runs
                // on every refresh message.
                UnSubscribeEvents();
                SubscribeEvents();
                ShowMainLoader = false;
                chargeId = null;
            }
            else
            {
                ShowMainLoader = true;
            }
        }

        /// <summary>
        /// Strips "$" from both amounts and compares the text first. A paid amount of exactly
        /// "0.00" returns the claim amount unchanged, and equal strings return "0.00". Otherwise
        /// both are parsed with the current culture, and text that fails to parse counts as 0. The
        /// difference is formatted with the default ToString, so "100.00" minus "40.50" gives
        /// "59.5". Both arguments must be non-null.
        /// </summary>
        private string CalculateUnpaidAmount(string claimAmount, string paidAmount)
        {
            claimAmount = claimAmount.Replace("$", string.Empty);
            paidAmount = paidAmount.Replace("$", string.Empty);

            if (paidAmount.Equals("0.00"))
            {
                return claimAmount;
            }

            if (claimAmount.Equals(paidAmount))
            {
                return "0.00";
            }
            double.TryParse(claimAmount, out double claimAmountNumber);
            double.TryParse(paidAmount, out double paidAmountNumber);

            return (claimAmountNumber - paidAmountNumber).ToString();
        }


        /// <summary>
        /// Builds PrepareClaimProcess from ClaimDetails and sends it with the Preprocess option.
        /// When HandleResponseAsync accepts the response, it copies the legal text into the DTO and
        /// records whether a PayToId came back. Any exception is sent to App Center Crashes
        /// together with the serialized DTO, and the method returns false, so callers only ever see
        /// true or false.
        /// </summary>
        public async Task<bool> PrepareClaimPreprocess()
        {
            try
            {
                SetClaimPreprocessData();

                // ChargeId and ClaimId are read before the service call and written back after it,
                // so anything the call does to those two fields on the shared DTO is undone.
                var chargeId = PrepareClaimProcess.ChargeId;
                var claimId = PrepareClaimProcess.ClaimId;

                SubmitClaimCommand claimPreprocessCommand = new SubmitClaimCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID
                };

                var response = await _claimService.SubmitClaim(claimPreprocessCommand, ClaimSubmitOptions.Preprocess, PrepareClaimProcess);

                var handleResponse = await HandleResponseAsync(response);

                if (handleResponse)
                {
                    PrepareClaimProcess.LegalText = response.LegalText;
                    PrepareClaimProcess.ChargeId = chargeId;
                    PrepareClaimProcess.ClaimId = claimId;

                    _isPayProvider = response.PayToId != null ? true : false;

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                string preprocess = "";

                if (PrepareClaimProcess != null)
                {
                    preprocess = JsonConvert.SerializeObject(PrepareClaimProcess, Formatting.Indented);
                }

                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "PrepareClaimProcess is null", (PrepareClaimProcess == null).ToString() },
                    {"PrepareClaimPreprocess", preprocess},
                });

                return false;
            }
        }

        /// <summary>
        /// Looks up the trimmed ServiceForName in the prefill list, case-insensitively under the
        /// current culture, and writes the matching Id into ClaimDetails.ServiceFor. No match sets
        /// ServiceFor to null; an empty trimmed name leaves it unchanged. ServiceForName must not
        /// be null, since Trim is called on it.
        /// </summary>
        private void GetMember()
        {
            var serviceForName = _claimService.ClaimDetails.ServiceForName.Trim();

            if (!string.IsNullOrEmpty(serviceForName))
            {
                var serviceFor = _claimService.ClaimPrefillData.ServiceFors.FirstOrDefault(c => c.ServiceForName.Equals(serviceForName, StringComparison.CurrentCultureIgnoreCase));

                _claimService.ClaimDetails.ServiceFor = serviceFor?.Id;
            }
        }

        /// <summary>
        /// If the date cannot be parsed, the error and the claim's fields go to App Center Crashes
        /// and the current local date is used instead. GetMember must run before the DTO is built,
        /// because it updates ClaimDetails.ServiceFor, which fills both ServiceFor and
        /// ServiceForId.
        /// </summary>
        private void SetClaimPreprocessData()
        {
            // Fallback value kept when parsing the claim's date throws.
            var dateOfService = DateTime.Now;
            try
            {
                // DateOfService is parsed as MM/dd/yyyy with the invariant culture.
                dateOfService = DateTime.ParseExact(_claimService.ClaimDetails.DateOfService, "MM/dd/yyyy", CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                var serializeClaimDetailStr = JsonConvert.SerializeObject(_claimService.ClaimDetails, Formatting.Indented);
                Crashes.TrackError(e, new Dictionary<string, string> {
                    {"ClaimDetail", serializeClaimDetailStr},
                    {"ChargeId", _claimService.ClaimDetails.ChargeId},
                    {"ClaimAmount", _claimService.ClaimDetails.ClaimAmount},
                    {"ClaimId", _claimService.ClaimDetails.ClaimId},
                    {"DateOfService", _claimService.ClaimDetails.DateOfService},
                    {"ServiceFor", _claimService.ClaimDetails.ServiceFor},
                    {"ServiceForName", _claimService.ClaimDetails.ServiceForName},
                    {"ServiceTypeId", _claimService.ClaimDetails.ServiceTypeId},
                    {"ServiceTypeName", _claimService.ClaimDetails.ServiceTypeName},
                    {"PayToId", _claimService.ClaimDetails.ProviderId},
                    {"ProviderName", _claimService.ClaimDetails.ProviderName},
                    {"AccountInvoiceNumber", _claimService.ClaimDetails.AccountInvoiceNumber},
                    {"CheckMemo", _claimService.ClaimDetails.CheckMemo}
                });
            }

            GetMember();

            // The date is reformatted to yyyy-MM-dd for the service, while the other fields are
            // copied from ClaimDetails as they stand.
            PrepareClaimProcess = new ClaimPreprocessDTO
            {
                ChargeId = _claimService.ClaimDetails.ChargeId,
                ClaimAmount = _claimService.ClaimDetails.ClaimAmount,
                ClaimId = _claimService.ClaimDetails.ClaimId,
                DateOfService = dateOfService.ToString("yyyy-MM-dd"),
                ServiceFor = _claimService.ClaimDetails.ServiceFor,
                ServiceForName = _claimService.ClaimDetails.ServiceForName,
                ServiceTypeId = _claimService.ClaimDetails.ServiceTypeId,
                ServiceTypeName = _claimService.ClaimDetails.ServiceTypeName,
                PayToId = _claimService.ClaimDetails.ProviderId,
                ProviderName = _claimService.ClaimDetails.ProviderName,
                ClaimDocs = _claimService.ClaimDetails.ClaimDocs,
                Description = _claimService.ClaimDetails.Description,
                AccountInvoiceNumber = _claimService.ClaimDetails.AccountInvoiceNumber,
                CheckMemo = _claimService.ClaimDetails.CheckMemo,
                ServiceForId = _claimService.ClaimDetails.ServiceFor,
            };
        }

        /// <summary>
        /// Besides choosing the icon, every call resets the edit state to ClaimCanEdit true,
        /// EditOptions "AddDocuments" and Resubmit false before applying the status. The switch
        /// compares status with localized constants through case guards in order, so the first
        /// matching group wins. A status that matches none returns an empty image and leaves the
        /// text colour as it was.
        /// </summary>
        private string SetClaimStatusImage(string status)
        {
            ClaimCanEdit = true;
            EditOptions = "AddDocuments";
            Resubmit = false;

            // Not-submitted and filing-cabinet claims get the full Edit/Submit/Delete sheet and are
            // marked for resubmission. Every other status only allows adding documents.
            string[] cannotEdit = { Strings.NotSubmittedClaimStatus, Strings.ClaimStatusFilingCabinet };
            if (cannotEdit.Contains(status))
            {
                ClaimCanEdit = true;
                EditOptions = "All";
                Resubmit = true;
            }

            var image = string.Empty;
            switch (status)
            {
                // Document-needed statuses get the take-action icon in red.
                case var _ when status == Strings.ClaimStatusPendingDocNeededCode:
                case var _ when status == Strings.ClaimStatusPaidDocNeededCode:
                    image = Images.TakeActionIcon;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    break;

                // Not-submitted and filing-cabinet codes are also listed above for the full action
                // sheet; here they only pick the incomplete icon and red text.
                case var _ when status == Strings.NotSubmittedClaimStatus:
                case var _ when status == Strings.ClaimStatusFilingCabinet:
                case var _ when status == Strings.ClaimStatusIneligibleRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusReturnedClaimFormCode:
                case var _ when status == Strings.ClaimStatusReimbursementVoidedCode:
                case var _ when status == Strings.ClaimStatusIneligibleCode:
                case var _ when status == Strings.ClaimStatusVoidedCode:
                    image = Images.IncompleteIcon;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    break;
                case var _ when status == Strings.ClaimStatusPaidCode:
                case var _ when status == Strings.ClaimStatusPaidAdjStatusTBDCode:
                case var _ when status == Strings.ClaimStatusPaidDocsNotReceivedCode:
                case var _ when status == Strings.ClaimStatusPaidByOtherCode:
                case var _ when status == Strings.ClaimStatusPaidPriorAdminCode:
                case var _ when status == Strings.ClaimStatusClosedCode:
                    image = Images.PaidIcon;
                    ClaimStatusTextColor = Colors.SynevanDarkGreen;
                    break;

                // These two share the ready-for-action icon but in grey, and unlike the
                // ready-for-action status they leave _readyForAction false.
                case var _ when status == Strings.ClaimStatusRepaymentReceivedCode:
                case var _ when status == Strings.ClaimStatusPartiallyPaidCode:
                    image = Images.ReadyForAction;
                    ClaimStatusTextColor = Colors.SynevanFontColorGrey;
                    break;

                case var _ when status == Strings.ClaimStatusHealthPlanAdjRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusReturnedClaimFormAttachedCode:
                case var _ when status == Strings.ClaimStatusProcessingReimbursementCode:
                case var _ when status == Strings.ClaimStatusUnderReviewCode:
                case var _ when status == Strings.ClaimStatusApprovedProcessingReimbursementCode:
                case var _ when status == Strings.ClaimStatusApprovedCode:
                case var _ when status == Strings.ClaimStatusPaidUnderReviewCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedUnderNewReviewCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedProcessingReimbursementCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusIneligibleUnderNewReviewCode:
                case var _ when status == Strings.ClaimStatusIneligibleCardSuspendedRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusPartialRepaymentReceivedCode:
                case var _ when status == Strings.ClaimStatusPendingFundsVerificationCode:
                case var _ when status == Strings.ClaimStatusPartiallyPaidUnderReviewCode:
                case var _ when status == Strings.ClaimStatusLoadedAwaitingActionCode:
                case var _ when status == Strings.ClaimStatusApprovedProcessingClaimPaymentCode:
                case var _ when status == Strings.ClaimStatusProcessingCode:
                case var _ when status == Strings.ClaimStatusToBeAddedToWagesCode:
                case var _ when status == Strings.ClaimStatusToBePartiallyAddedToWagesCode:
                case var _ when status == Strings.ClaimStatusReadyForPaymentCode:
                case var _ when status == Strings.ClaimStatusPaymentNoticeSentToProviderCode:
                case var _ when status == Strings.ClaimStatusRepaymentProcessingCode:
                    image = Images.ProcessingIcon;
                    ClaimStatusTextColor = Colors.SynevanFontColorGrey;
                    break;
                // The only branch that sets _readyForAction, which makes EditClaim offer the
                // account-specific payment actions.
                case var _ when status == Strings.ReadyForActionClaimStatus:
                    image = Images.ReadyForAction;
                    ClaimStatusTextColor = Colors.SynevanRedError;
                    _readyForAction = true;
                    break;
                default:
                    break;
            }

            return image;
        }

        /// <summary>
        /// Maps a raw status code to one of four localized group labels: incomplete, in progress,
        /// ready for action or paid; an unknown code gives an empty string. The paid label is what
        /// the ClaimAccountInvoiceNumber setter checks before showing the invoice number.
        /// </summary>
        private string GetClaimStatusGroup(string status)
        {
            string claimStatus = string.Empty;

            switch (status)
            {
                case var _ when status == Strings.ClaimStatusFilingCabinetCode:
                case var _ when status == Strings.ClaimStatusReturnedClaimFormCode:
                case var _ when status == Strings.ClaimStatusReimbursementVoidedCode:
                case var _ when status == Strings.ClaimStatusNotSubmittedCode:
                case var _ when status == Strings.ClaimStatusIneligibleCode:
                case var _ when status == Strings.ClaimStatusPendingDocNeededCode:
                case var _ when status == Strings.ClaimStatusPaidDocNeededCode:
                case var _ when status == Strings.ClaimStatusVoidedCode:
                case var _ when status == Strings.ClaimStatusIneligibleRepaymentRequiredCode:
                    claimStatus = Strings.ClaimStatusIncomplete;
                    break;

                case var _ when status == Strings.ClaimStatusProcessingReimbursementCode:
                case var _ when status == Strings.ClaimStatusUnderReviewCode:
                case var _ when status == Strings.ClaimStatusApprovedProcessingReimbursementCode:
                case var _ when status == Strings.ClaimStatusApprovedCode:
                case var _ when status == Strings.ClaimStatusPaidUnderReviewCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedUnderNewReviewCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedCode:
                case var _ when status == Strings.ClaimStatusPartiallyApprovedProcessingReimbursementCode:
                case var _ when status == Strings.ClaimStatusIneligibleUnderNewReviewCode:
                case var _ when status == Strings.ClaimStatusIneligibleCardSuspendedRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusPartialRepaymentReceivedCode:
                case var _ when status == Strings.ClaimStatusPendingFundsVerificationCode:
                case var _ when status == Strings.ClaimStatusPartiallyPaidUnderReviewCode:
                case var _ when status == Strings.ClaimStatusLoadedAwaitingActionCode:
                case var _ when status == Strings.ClaimStatusHealthPlanAdjRepaymentRequiredCode:
                case var _ when status == Strings.ClaimStatusReturnedClaimFormAttachedCode:
                case var _ when status == Strings.ClaimStatusApprovedProcessingClaimPaymentCode:
                case var _ when status == Strings.ClaimStatusProcessingCode:
                case var _ when status == Strings.ClaimStatusToBeAddedToWagesCode:
                case var _ when status == Strings.ClaimStatusToBePartiallyAddedToWagesCode:
                case var _ when status == Strings.ClaimStatusReadyForPaymentCode:
                case var _ when status == Strings.ClaimStatusPaymentNoticeSentToProviderCode:
                case var _ when status == Strings.ClaimStatusRepaymentProcessingCode:
                case var _ when status == Strings.ClaimStatusRepaymentReceivedCode:
                case var _ when status == Strings.ClaimStatusPartiallyPaidCode:
                    claimStatus = Strings.ClaimStatusInProgress;
                    break;
                case var _ when status == Strings.ReadyForActionClaimStatus:
                    claimStatus = Strings.ClaimStatusReadyForAction;
                    break;
                case var _ when status == Strings.ClaimStatusPaidCode:
                case var _ when status == Strings.ClaimStatusPaidAdjStatusTBDCode:
                case var _ when status == Strings.ClaimStatusPaidDocsNotReceivedCode:
                case var _ when status == Strings.ClaimStatusPaidPriorAdminCode:
                case var _ when status == Strings.ClaimStatusPaidByOtherCode:
                case var _ when status == Strings.ClaimStatusClosedCode:
                    claimStatus = Strings.ClaimStatusPaid;
                    break;
                default:
                    break;
            }

            return claimStatus;
        }

        #region Actions
        /// <summary>
        /// Turns the loader on and, if preprocessing succeeds, opens the first payment step with
        /// the edit title, the prepared DTO and the pay-provider flag.
        /// </summary>
        private async Task OnEditClaimClicked()
        {

            ShowMainLoader = true;
            AnalyticsHelper.Track(UserTapped.EditClaim, PageName);
            var handleResponse = await PrepareClaimPreprocess();
            if (handleResponse)
            {
                await Navigation.PushAsync<PaymentProcessStep1ViewModel>
                            (
                                (Strings.EditClaim, PrepareClaimProcess, _isPayProvider)
                            );
                AnalyticsHelper.Track(PageName.PaymentProcessStep1, PageName);
            }
        }

        /// <summary>
        /// Nothing is sent unless the user accepts the confirmation alert.
        /// </summary>
        private async Task OnDeleteClaimClicked()
        {
            AnalyticsHelper.Track(UserTapped.DeleteClaim, PageName);

            CancellationTokenSource source = new CancellationTokenSource();

            var res = await DisplayAlert(null, Strings.DeleteClaim, Strings.Accept, Strings.Cancel, source);

            if (res)
            {
                await DeleteClaim();
            }
        }

        /// <summary>
        /// Runs preprocessing first so PrepareClaimProcess reflects the current claim, then sends
        /// it with the charge-delete option. Success requires both HandleResponseAsync and the
        /// status code "A000"; after that the claims list is told to reload, a confirmation is
        /// shown and the page is popped.
        /// </summary>
        private async Task DeleteClaim()
        {
            var handleResponse = await PrepareClaimPreprocess();

            SubmitClaimCommand commandDelete = new SubmitClaimCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
            };


            ShowMainLoader = true;
            var response = await _claimService.SubmitClaim(commandDelete, ClaimSubmitOptions.FCChargeDeleteProcessing, PrepareClaimProcess);
            ShowMainLoader = false;

            var handleResponseDelete = await HandleResponseAsync(response);

            if (handleResponseDelete && response.Status.Equals("A000"))
            {
                ShowMainLoader = false;
                // ReloadClaimsList is sent with an empty string and false, the same payload
                // SubmitClaim uses.
                MessagingCenter.Send<object, Tuple<string, bool>>(this, MessageCenter.ReloadClaimsList, new Tuple<string, bool>(string.Empty, false));
                await DisplayAlert(Strings.Deleted, Strings.ClaimDeleted, Strings.Ok, new CancellationTokenSource());
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// After a successful preprocess, any legal text must be accepted before going on.
        /// DisplayDocsRequiredIfNeed receives the number of pending documents and a callback that
        /// performs the actual submit.
        /// </summary>
        private async Task OnSubmitClaimClicked()
        {
            ShowMainLoader = true;
            AnalyticsHelper.Track(UserTapped.SubmitClaim, PageName);
            if (!await PrepareClaimPreprocess())
            {
                ShowMainLoader = false;
                return;
            }

            if (!string.IsNullOrEmpty(PrepareClaimProcess.LegalText))
            {
                var res = await DisplayAlert(Strings.LegalInfo, PrepareClaimProcess.LegalText, Strings.Ok, Strings.Cancel, new CancellationTokenSource());

                if (res)
                {
                    // A copy is passed, so clearing DocumentsToBeUploaded after the upload does
                    // not empty the list the upload service received. A failed upload stops the
                    // flow before submission.
                    if (DocumentsToBeUploaded != null && DocumentsToBeUploaded.Any() && !await UploadDocuments(DocumentsToBeUploaded.ToList()))
                    {
                        ShowMainLoader = false;
                        return;
                    }


                    await DisplayDocsRequiredIfNeed(_accountService, DocumentsToBeUploaded?.Count ?? 0, async (b) => { await SubmitClaim(); });

                }
            }
            else
            {
                // Without legal text, pending documents are not uploaded here; only their count is
                // passed on.
                await DisplayDocsRequiredIfNeed(_accountService, DocumentsToBeUploaded?.Count ?? 0, async (b) => { await SubmitClaim(); });
            }
        }

        /// <summary>
        /// Uploads a copy of the pending documents and reports success in a fixed English alert.
        /// With none pending it only asks the user to add one, and an upload failure shows nothing
        /// further here.
        /// </summary>
        private async Task OnAddDocumentationClicked()
        {
            List<ClaimDocument> toUpload = DocumentsToBeUploaded?.ToList() ?? new List<ClaimDocument>();
            if (toUpload.Count > 0)
            {
                var res = await UploadDocuments(toUpload);
                if (res)
                {
                    await DisplayAlert("", "Document(s) uploaded.", "Ok", new CancellationTokenSource());
                }
            }
            else
            {
                await DisplayAlert("", "Please add at least one document to upload.", "Ok", new CancellationTokenSource());
            }
        }

        /// <summary>
        /// Sends the PrepareClaimProcess already built by the preceding PrepareClaimPreprocess call
        /// with the submit option. On an accepted response it reloads the claims list, confirms and
        /// pops the page.
        /// </summary>
        private async Task SubmitClaim()
        {
            SubmitClaimCommand submitCommand = new SubmitClaimCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };

            ShowMainLoader = true;
            var response = await _claimService.SubmitClaim(submitCommand, ClaimSubmitOptions.FCSubmitProcessing, PrepareClaimProcess);
            ShowMainLoader = false;
            var handleResponse = await HandleResponseAsync(response);
            if (handleResponse)
            {
                MessagingCenter.Send<object, Tuple<string, bool>>(this, MessageCenter.ReloadClaimsList, new Tuple<string, bool>(string.Empty, false));
                await DisplayAlert(Strings.Success, Strings.ClaimSuccesfullySubmited, Strings.Ok, new CancellationTokenSource());
                await Navigation.PopAsync();
            }
        }
        #endregion

        #region Attachments

        /// <summary>
        /// Null results are ignored. The file is added only if CheckFileSize accepts it and the
        /// list is still under MaxDocuments, so a document picked when 5 are already shown is
        /// dropped without an alert. The add command is disabled while this runs, and the counter
        /// text is refreshed from the list count afterwards.
        /// </summary>
        protected override async Task OnDocumentReceived(FileResult fileResult)
        {
            if (fileResult != null)
            {
                AttachDocumentCommand.CanRun = false;
                CanAddMoreDocuments = ClaimDocsList.Count < MaxDocuments;

                try
                {
                    var isFileAccepted = await CheckFileSize(fileResult);
                    if (isFileAccepted)
                    {
                        if (ClaimDocsList.Count < MaxDocuments)
                        {
                            var claimDocuments = new List<ClaimDocument>() { new ClaimDocument(fileResult) };
                            ClaimDocsList.AddRange(claimDocuments);
                            DocumentsToBeUploaded.AddRange(claimDocuments);
                            CanAddMoreDocuments = ClaimDocsList.Count < MaxDocuments;
                        }
                    }
                    else
                    {
                        // Waits TimeDelay before the too-big alert, which names the picked file.
                        await Task.Delay(TimeDelay);
                        await DisplayAlert(string.Empty, fileResult.FileName + " " + Strings.FileIsTooBig, Strings.Ok, new CancellationTokenSource());
                    }

                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    await Task.Delay(TimeDelay);
                    ShowError(Strings.AddDocumentError);
                }
                ClaimDocsCount = string.Format(Strings.DocumentsCounter, ClaimDocsList?.Count());
                AttachDocumentCommand.CanRun = true;
            }
        }

        /// <summary>
        /// Adds a batch only if all of it fits. With 3 documents shown, 2 images are accepted (3 +
        /// 2 &lt;= 5), but 3 images are all rejected with the maximum-documents alert. For
        /// receipts, each entry is a URL that is downloaded to a local file first; each file is
        /// then loaded through IFileService and wrapped as a ClaimDocument.
        /// </summary>
        protected override async Task OnPhotoReceived(List<string> images, bool isReceipt = false)
        {

            if (images != null)
            {
                AttachDocumentCommand.CanRun = false;
                // This early value uses <, so a batch that exactly reaches the limit already
                // disables adding; it is recomputed after the add.
                CanAddMoreDocuments = ClaimDocsList.Count + images.Count < MaxDocuments;

                try
                {
                    if (ClaimDocsList.Count + images.Count <= MaxDocuments)
                    {
                        List<ClaimDocument> attachmentsPicked = new List<ClaimDocument>();
                        foreach (var imagePath in images)
                        {
                            var path = imagePath;
                            if (isReceipt)
                            {
                                path = GetImageBitmapFromUrl(imagePath);
                            }
                            Common.File file = await Resolver.Get<IFileService>().LoadFileAsync(path);
                            HandleImageToPush(file);
                            attachmentsPicked.Add(new ClaimDocument(file));
                        }

                        ShowMainLoader = false;
                        ClaimDocsList.AddRange(attachmentsPicked);
                        DocumentsToBeUploaded.AddRange(attachmentsPicked);
                        CanAddMoreDocuments = ClaimDocsList.Count < MaxDocuments;
                    }
                    else
                    {
                        await Task.Delay(500);
                        // The alert is posted to the main thread and not awaited, so
                        // CanAddMoreDocuments and the counter update without waiting for it to be
                        // dismissed.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(null, string.Format(Strings.MaxDocuments, MaxDocuments), Strings.Ok, new CancellationTokenSource());
                        });

                        CanAddMoreDocuments = ClaimDocsList.Count < MaxDocuments;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a failed receipt download or file load, drops the
                    // whole batch, since nothing is added to either list before the loop ends.
                    ShowMainLoader = false;
                    _log.Error(ex);
                    await Task.Delay(TimeDelay);
                    ShowError(Strings.AddDocumentError);
                }

                ClaimDocsCount = string.Format(Strings.DocumentsCounter, ClaimDocsList?.Count());
                AttachDocumentCommand.CanRun = true;
            }

        }

        /// <summary>
        /// Replaces the file's data with the output of ImageResizer for 960 by 960, named with
        /// ClaimIdDecoded. It runs only when the DependencyService resolved an IImageService.
        /// </summary>
        private async Task HandleImageToPush(Common.File file)
        {
            if (_imageService != null)
            {
                file.Data = await ImageResizer.ResizeImage(file.Data, ClaimIdDecoded, 960, 960);
            }
        }

        /// <summary>
        /// Checks storage read permission, shows the rationale alert when the platform asks for it,
        /// then requests the permission. It returns true only when the final status is Granted; any
        /// exception is logged as an App Center event and gives false.
        /// </summary>
        private async Task<bool> CheckRuntimeStoragePermissionsAsync()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

                if (status != PermissionStatus.Granted)
                {
                    if (Permissions.ShouldShowRationale<Permissions.StorageRead>())
                    {
                        await DisplayAlert(null, Strings.StoragePermissionRequired, Strings.Ok, new CancellationTokenSource());
                    }

                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Error requesting permissions", new Dictionary<string, string> {
                        { "message", ex.Message },
                        { "stacktrace", ex.StackTrace } });
                return false;
            }
        }

        /// <summary>
        /// Uploads the given documents against the claim and charge ids, passing the current page's
        /// navigation and names identifying the caller. On success it refreshes the counter and
        /// clears DocumentsToBeUploaded. On failure it logs an App Center event and a debug entry,
        /// closes any open popups while ignoring errors from that, and returns false with the
        /// pending list left intact.
        /// </summary>
        private async Task<bool> UploadDocuments(List<ClaimDocument> attachments)
        {
            try
            {
                UploadResult uploadResult = await _uploadService.Upload(_claimService.ClaimDetails.ClaimId, _claimService.ClaimDetails.ChargeId, attachments, Navigation.CurrentPage.Navigation, "ClaimDetailsViewModel", "UploadDocuments");
                ClaimDocsCount = string.Format(Strings.DocumentsCounter, ClaimDocsList.Count);
                DocumentsToBeUploaded.Clear();
            }
            catch (Exception ex)
            {
                var eventName = "Upload Attachment Error";
                var eventProperties = new Dictionary<string, string>
                {
                    { "claimId", _claimService?.ClaimDetails?.ClaimId },
                    { "employeeId", _accountService?.CurrentUser?.SelectedEmployer?.EmployeeID },
                    { "exception", ex.Message },
                    { "stacktrace", ex.StackTrace },
                    { "VM", "ClaimDetailsViewModel" },
                };
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, eventProperties);
                _log.Debug(eventName, eventProperties);
                try
                {
                    await Navigation.CurrentPage.Navigation.PopAllPopupAsync(true);
                }
                catch (Exception) { }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Downloads the URL synchronously with WebClient and saves the bytes under local
        /// application data, naming the file with the current tick count. The extension is pdf when
        /// the URL contains "pdf" anywhere and png otherwise, whatever the real content; a failed
        /// download throws to the caller.
        /// </summary>
        private string GetImageBitmapFromUrl(string url)
        {
            WebClient webClient = new WebClient();
            byte[] dataS = webClient.DownloadData(url);

            var ext = url.Contains("pdf") ? "pdf" : "png";

            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"receiptDocs_{DateTime.Now.Ticks}.{ext}");
            using (MemoryStream mem = new MemoryStream(dataS))
            {
                using (var fs = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    mem.CopyTo(fs);
                }
            }

            return file;
        }

        /// <summary>
        /// Deletes the file if it exists; any error is logged and swallowed rather than thrown.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }
        #endregion
    }
}
