/*
 * Shows a filled-in payment claim for review and sends it on. The constructor copies the claim
 * DTO, and the document list kept in PaymentProcessStep2ViewModel's static ClaimDocsList, into
 * bindable display properties. Confirm shows the legal text, submits the claim, uploads its
 * documents, clears the earlier steps' static state and the cache folder, then opens the success
 * page. Save submits the claim for processing and returns to the dashboard, or, when editing, back
 * to an earlier page. Each command handler sets its own CanRun to false while it runs and sets it
 * back to true at the end.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Enums;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// The static PaymentProcessStep1ViewModel.NewClaim and
    /// PaymentProcessStep2ViewModel.ClaimDocsList carry the wizard's data between steps. This class
    /// reads them, and sets both to null once a claim is saved, submitted or cancelled, so the next
    /// claim starts empty.
    /// </summary>
    public class PaymentProcessConfirmationViewModel : AppViewModel
    {
        private string _navigationBarTitle;
        private ClaimPreprocessDTO _newClaim;
        private string _claimDate;
        private string _claimProviderName;
        private string _claimServiceFor;
        private string _claimDescription;
        private string _claimAccountInvoiceNumber;
        private string _claimCheckMemo;
        private string _claimServiceType;
        private string _claimCost;
        private string _claimDocsCount;
        private string _claimDocName;

        private bool _isDescriptionVisible;
        private bool _isAccountInvoiceNumberVisible;
        private bool _isCheckMemoVisible;
        /// <summary>
        /// Starts true so the Confirm button is enabled on arrival. Confirm sets it to false only
        /// while it runs.
        /// </summary>
        private bool _confirmButtonState = true;
        /// <summary>
        /// Read by CreateClaimProcessing to choose between reloading the claims list and popping
        /// back, or going to the dashboard.
        /// </summary>
        private bool _isEditing;

        private ObservableCollection<ClaimDocument> _claimDocsList;

        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;
        /// <summary>
        /// Built in the constructor from the two injected services rather than injected itself.
        /// </summary>
        private readonly IUploadService _uploadService;


        protected override PageName PageName => PageName.PaymentProcessConfirmation;

        public string NavigationBarTitle
        {
            get => _navigationBarTitle;
            set => SetProperty(ref _navigationBarTitle, value);
        }

        public ClaimPreprocessDTO NewClaim
        {
            get => _newClaim;
            set => SetProperty(ref _newClaim, value);
        }

        public string ClaimDate
        {
            get => _claimDate;
            set => SetProperty(ref _claimDate, value);
        }

        public string ClaimProviderName
        {
            get => _claimProviderName;
            set => SetProperty(ref _claimProviderName, value);
        }

        public bool ConfirmButtonState
        {
            get => _confirmButtonState;
            set => SetProperty(ref _confirmButtonState, value);
        }

        public string ClaimServiceFor
        {
            get => _claimServiceFor;
            set => SetProperty(ref _claimServiceFor, value);
        }

        public string ClaimDescription
        {
            get => _claimDescription;
            set => SetProperty(ref _claimDescription, value);
        }

        public string ClaimAccountInvoiceNumber
        {
            get => _claimAccountInvoiceNumber;
            set => SetProperty(ref _claimAccountInvoiceNumber, value);
        }

        public string ClaimCheckMemo
        {
            get => _claimCheckMemo;
            set => SetProperty(ref _claimCheckMemo, value);
        }

        public string ClaimServiceType
        {
            get => _claimServiceType;
            set => SetProperty(ref _claimServiceType, value);
        }

        public string ClaimCost
        {
            get => _claimCost;
            set => SetProperty(ref _claimCost, value);
        }

        public string ClaimDocsCount
        {
            get => _claimDocsCount;
            set => SetProperty(ref _claimDocsCount, value);
        }

        public string ClaimDocName
        {
            get => _claimDocName;
            set => SetProperty(ref _claimDocName, value);
        }

        public bool IsDescriptionVisible
        {
            get => _isDescriptionVisible;
            set => SetProperty(ref _isDescriptionVisible, value);
        }

        public bool IsAccountInvoiceNumberVisible
        {
            get => _isAccountInvoiceNumberVisible;
            set => SetProperty(ref _isAccountInvoiceNumberVisible, value);
        }

        public bool IsCheckMemoVisible
        {
            get => _isCheckMemoVisible;
            set => SetProperty(ref _isCheckMemoVisible, value);
        }

        public bool IsEditing
        {
            get => _isEditing;
            set => SetProperty(ref _isEditing, value);
        }

        public ObservableCollection<ClaimDocument> ClaimDocsList
        {
            get => _claimDocsList;
            set => SetProperty(ref _claimDocsList, value);
        }

        public RelayCommand CancelPaymentCommand { get; private set; }

        private async Task CancelPayment()
        {
            // Disabling the command first stops a second tap from starting another run while the
            // alert is open.
            CancelPaymentCommand.CanRun = false;
            ShowMainLoader = false;

            AnalyticsHelper.Track(UserTapped.CancelClaim, PageName);
            var cancelClaim = await DisplayAlert(null, Strings.CancelClaimProcessMessage, Strings.Yes, Strings.No, new CancellationTokenSource());
            if (cancelClaim)
            {
                // Pages change only after a Yes answer. A No leaves the entered claim and
                // documents in the static step fields.
                await Navigation.PushAsync<DashboardViewModel>(new { previousPage = PageName });
                ClearNavigationRoot();
                PaymentProcessStep1ViewModel.NewClaim = null;
                PaymentProcessStep2ViewModel.ClaimDocsList = null;
            }

            CancelPaymentCommand.CanRun = true;
        }

        public RelayCommand ConfirmCommand { get; private set; }

        private async Task Confirm()
        {
            ConfirmCommand.CanRun = false;
            ConfirmButtonState = false;
            await WaitAnimation();

            AnalyticsHelper.Track(UserTapped.Confirm, PageName);

            // Each double space becomes newline, space, newline, so "A  B" is shown as A, a spacer
            // line, then B. A null LegalText stays null through the ?. call.
            string legalText = NewClaim.LegalText?.Replace("  ", "\n" + " " + "\n");
            // The claim is sent only when legal text exists and the user taps Ok. With null or
            // empty legal text, Confirm only tracks the tap and re-enables the button.
            if (!string.IsNullOrEmpty(NewClaim.LegalText) && await DisplayAlert(Strings.LegalInfo, legalText, Strings.Ok, Strings.Cancel, new CancellationTokenSource()))
            {
                ShowMainLoader = true;
                await SendClaimPreprocess();
                ShowMainLoader = false;
            }

            // Re-enabled whether or not the claim was sent or the user cancelled.
            ConfirmButtonState = true;
            ConfirmCommand.CanRun = true;
        }

        public RelayCommand PreviousStepCommand { get; set; }

        private async Task PreviousStep()
        {
            PreviousStepCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.PreviousStep, PageName);

            await WaitAnimation();
            await Navigation.PopAsync();

            PreviousStepCommand.CanRun = true;
        }

        public RelayCommand<string> SelectedClaimDocCommand { get; private set; }

        private async Task SelectedClaimDoc(string imagePath)
        {
            SelectedClaimDocCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.Document, PageName);

            // The extension check ignores case under the current culture. Paths ending in .pdf are
            // not opened; any other file goes to the document viewer with the tapped path.
            if (!imagePath.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
            {
                await Navigation.PushAsync<DocumentViewerViewModel>(new { source = string.Empty, exampleDocType = string.Empty, imagePath });

                AnalyticsHelper.Track(PageName.DocumentViewer, PageName);
            }

            SelectedClaimDocCommand.CanRun = true;
        }

        public RelayCommand SavePaymentCommand { get; private set; }

        private async Task SavePayment()
        {
            SavePaymentCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.SaveClaim, PageName);

            var saveClaim = await DisplayAlert(null, Strings.CompleteItLater, Strings.Yes, Strings.No, new CancellationTokenSource());
            if (saveClaim)
            {
                ShowMainLoader = true;
                // CreateClaimProcessing hides the loader itself before its success alert. Setting
                // it false here also covers the path where the response is not a success.
                await CreateClaimProcessing();
                ShowMainLoader = false;
            }

            SavePaymentCommand.CanRun = true;
        }

        /// <summary>
        /// SetClaimInformation runs while the static step-2 document list is still set. The screen
        /// title is kept and later passed to the success page.
        /// </summary>
        public PaymentProcessConfirmationViewModel(IClaimService claimService, IAccountService accountService, ClaimPreprocessDTO newClaim, string screenTitle, bool isEditing)
        {
            _claimService = claimService;
            _accountService = accountService;
            IsEditing = isEditing;
            _navigationBarTitle = screenTitle;

            _uploadService = new UploadService(_accountService, _claimService);

            NewClaim = newClaim;
            SetClaimInformation();

            SavePaymentCommand = new RelayCommand(async () => await SavePayment(), true);
            CancelPaymentCommand = new RelayCommand(async () => await CancelPayment(), true);
            ConfirmCommand = new RelayCommand(async () => await Confirm(), true);
            SelectedClaimDocCommand = new RelayCommand<string>(async arg => await SelectedClaimDoc(arg), true);
            PreviousStepCommand = new RelayCommand(async () => await PreviousStep(), true);
        }

        public async Task CreateClaimProcessing()
        {
            // Both submit methods build the same command from the current user's selected employer
            // and session.
            var command = new SubmitClaimCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };

            ClaimPreprocessDTO response = await _claimService.SubmitClaim(command, ClaimSubmitOptions.FCCreateProcessing, NewClaim);
            // HandleResponseAsync decides whether the response counts as success. On false this
            // method does nothing more.
            bool success = await HandleResponseAsync(response);


            if (success)
            {
                // The returned DTO replaces the one built on the earlier steps.
                NewClaim = response;
                PaymentProcessStep2ViewModel.ClaimDocsList = null;
                PaymentProcessStep1ViewModel.NewClaim = null;

                if (_isEditing)
                {
                    // When an existing claim is edited, subscribers to "reloadClaimsList" get the
                    // charge id and false.
                    Xamarin.Forms.MessagingCenter.Send<object, Tuple<string, bool>>(this, "reloadClaimsList", new Tuple<string, bool>(response.ChargeId, false));
                }

                ShowMainLoader = false;
                await DisplayAlert(Strings.Success, Strings.ClaimSuccesfullySaved, Strings.Ok, new CancellationTokenSource());

                if (_isEditing)
                {
                    // Removes the two pages right below this one, because the count drops after
                    // the first Remove. For example, a stack of P0, P1, P2, P3, this loses P2 then
                    // P3, and the pop then shows P1. This needs at least three pages on the stack.
                    Navigation.Remove(Navigation.NavigationStack[Navigation.NavigationStack.Count - 3]);
                    Navigation.Remove(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                    await Navigation.PopAsync();
                }
                else
                {
                    // The dashboard is pushed before this page is removed, so Back does not return
                    // to the confirmation screen.
                    await Navigation.PushAsync<DashboardViewModel>(new { previousPage = PageName });
                    Navigation.Remove(this);
                }
            }
        }

        public async Task SendClaimPreprocess()
        {
            var command = new SubmitClaimCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };
            // A claim with no ClaimId gets FinalSubmit. A claim that already has an id gets
            // FCSubmitProcessing.
            var options = string.IsNullOrEmpty(NewClaim.ClaimId) ? ClaimSubmitOptions.FinalSubmit : ClaimSubmitOptions.FCSubmitProcessing;
            ClaimPreprocessDTO response = await _claimService.SubmitClaim(command, options, NewClaim);
            bool success = await HandleResponseAsync(response);

            if (success)
            {
                // NewClaim is replaced before the upload because UploadDocuments takes ClaimId and
                // ChargeId from it.
                NewClaim = response;
                await UploadDocuments();
                // The static list is cleared only after the upload, since UploadDocuments reads
                // its documents from it.
                PaymentProcessStep2ViewModel.ClaimDocsList = null;
                PaymentProcessStep1ViewModel.NewClaim = null;
                ClearCacheFolder();


                // The anonymous object passes the decoded claim id, the claim, the charge id and
                // the title to the success page as named values.
                await Navigation.PushAsync<PaymentProcessSuccessfulViewModel>(
                    new { response.ClaimIdDecoded, NewClaim, response.ChargeId, NavigationBarTitle = _navigationBarTitle });

            }
        }

        private static void ClearCacheFolder()
        {
            var cacheFolder = FileSystem.CacheDirectory;
            var files = Directory.GetFiles(cacheFolder);
            // Keeps only files whose names end in "sqlite" and deletes the rest.
            // Directory.GetFiles lists the top folder only, so subfolders are left alone.
            var imagesList = files.Where(p => !p.EndsWith("sqlite"));
            foreach (var file in imagesList)
            {
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
            }
        }

        private void SetClaimInformation()
        {
            try
            {
                var dateOfService = string.Empty;
                // The date is parsed with Convert.ToDateTime under the current culture and shown
                // as a three-letter month, a two-digit day and a four-digit year. A null or empty
                // date gives an empty string. A string that can't be parsed throws, the catch
                // below handles it, and the fields after this one keep their previous values.
                ClaimDate = !string.IsNullOrEmpty(NewClaim?.DateOfService) ? Convert.ToDateTime(NewClaim.DateOfService).ToString("MMM dd, yyyy") : dateOfService;
                ClaimProviderName = NewClaim?.ProviderName;
                ClaimServiceFor = NewClaim?.ServiceForName;
                ClaimServiceType = NewClaim?.ServiceTypeName;

                // Each optional field is reset to empty and filled only when the claim has a
                // non-empty value. Its visibility flag is set true here but never back to false,
                // so it keeps its default false otherwise.
                ClaimDescription = string.Empty;
                if (ShouldFieldBeVisible(NewClaim?.Description))
                {
                    IsDescriptionVisible = true;
                    ClaimDescription = NewClaim?.Description;
                }

                ClaimAccountInvoiceNumber = string.Empty;
                if (ShouldFieldBeVisible(NewClaim?.AccountInvoiceNumber))
                {
                    IsAccountInvoiceNumberVisible = true;
                    ClaimAccountInvoiceNumber = NewClaim?.AccountInvoiceNumber;
                }

                ClaimCheckMemo = string.Empty;
                if (ShouldFieldBeVisible(NewClaim?.CheckMemo))
                {
                    IsCheckMemoVisible = true;
                    ClaimCheckMemo = NewClaim?.CheckMemo;
                }

                // A null ClaimAmount yields just "$ ", since concatenating null adds nothing.
                ClaimCost =  "$ " + NewClaim?.ClaimAmount;

                // Shows a count of zero by default. ClaimDocsList stays unset unless step 2 left a
                // list behind.
                ClaimDocsCount = string.Format(Strings.DocumentsCounter, 0);
                if (PaymentProcessStep2ViewModel.ClaimDocsList != null)
                {
                    ClaimDocsList = PaymentProcessStep2ViewModel.ClaimDocsList ?? new ObservableCollection<ClaimDocument>();
                    ClaimDocsCount = string.Format(Strings.DocumentsCounter, ClaimDocsList.Count);
                }
            }
            catch (Exception ex)
            {

                // The error is logged along with the claim id, which may be null when there is no
                // claim.
                _log.Error(ex);
                _log.Debug("Unable to set claim information", new Dictionary<string, string>
                {
                    { "claimId", NewClaim?.ClaimId }
                });
            }
        }

        private bool ShouldFieldBeVisible(string field)
        {
            // Whitespace-only text counts as non-empty and so is shown.
            bool isFieldVisible = !string.IsNullOrEmpty(field);
            return isFieldVisible;
        }

        private async Task UploadDocuments()
        {
            try
            {
                // Copies the static collection into a List, or passes null when step 2 has no
                // list.
                var claimDocs = PaymentProcessStep2ViewModel.ClaimDocsList?.ToList();
                // The upload gets the current page's Navigation plus this class and method name.
                var result = await _uploadService.Upload(NewClaim.ClaimId, NewClaim.ChargeId, claimDocs, Navigation.CurrentPage.Navigation, nameof(PaymentProcessConfirmationViewModel), nameof(UploadDocuments));
            }
            catch (Exception ex)
            {
                // Any upload exception is reported to App Center and the log, not rethrown, so
                // SendClaimPreprocess still goes on to the success page. The claim id here comes
                // from the claim service's ClaimDetails, not from NewClaim.
                string eventName = "Upload Attachment Error";
                var properties = new Dictionary<string, string>()
                    {
                        { "claimId", _claimService?.ClaimDetails?.ClaimId },
                        { "employeeId", _accountService?.CurrentUser?.SelectedEmployer?.EmployeeID },
                        { "exception", ex.Message },
                        { "stacktrace", ex.StackTrace },
                        { "VM", nameof(PaymentProcessConfirmationViewModel)},
                    };
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, properties);
                _log.Debug(eventName, properties);
            }
        }
    }
}
