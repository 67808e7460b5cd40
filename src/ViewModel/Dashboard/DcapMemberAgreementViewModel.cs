/*
 * Turns a prepared DCAP agreement into a signed PDF and uploads it as a claim attachment. The
 * constructor copies the provider, claim and member name into bound state. Continue renders the
 * agreement template to HTML, appends the provider signature and asks the platform PDF converter
 * to write a file. The upload then waits for a "PdfStatus" message: a status containing
 * "Completed" reads the file, posts it through the claim service and, on success, returns four
 * pages back. Any other status, or an exception, shows an upload error, and Cancel offers the same
 * four-page return after confirmation.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Pages;
using EvroRa.Pages.Dashboard;
using EvroRa.Resources;
using EvroRa.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using EvroRa.Templates;
using EvroRa.Interfaces;

namespace EvroRa.ViewModel.Dashboard
{
    public class DcapMemberAgreementViewModel : AppViewModel
    {
        private string _providerNameLabel;
        public string ProviderNameLabel
        {
            get { return _providerNameLabel; }
            set { SetProperty(ref _providerNameLabel, value); }
        }

        private string _memberNameLabel;
        public string MemberNameLabel
        {
            get { return _memberNameLabel; }
            set { SetProperty(ref _memberNameLabel, value); }
        }

        private ClaimInformationDTO _claimInformationDTO;
        public ClaimInformationDTO ClaimInformationDTO
        {
            get { return _claimInformationDTO; }
            set { SetProperty(ref _claimInformationDTO, value); }
        }

        protected override PageName PageName => PageName.DocumentViewer;

        private IAccountService _accountService { get; set; }
        private IClaimService _claimService { get; set; }

        public RelayCommand ContinueCommand { get; private set; }
        public RelayCommand CancelCommand { get; internal set; }
        /// <summary>
        /// The agreement model rendered by the template. The constructor fills in its MemberName
        /// before any rendering.
        /// </summary>
        public DcapAgreementDTO DcapAgreementDTO { get; private set; }


        private async Task Continue()
        {
            // Re-enabled right after subscribing rather than after the upload, so the command is
            // blocked only while the PDF conversion is being started.
            ContinueCommand.CanRun = false;
            var template = new DcapAgreementTemplate() { Model = DcapAgreementDTO };
            var htmlString = template.GenerateString();
            // The signature markup is appended after the rendered template, so it lands at the end
            // of the HTML given to the converter.
            htmlString += DcapAgreementDTO.ProviderSignature;

            // The file name is the prefix, the provider name and a timestamp. The timestamp has an
            // unpadded month, a two-digit day, a four-digit year, the 12-hour hour, minutes,
            // seconds and an AM/PM designator. The handler below captures the returned path.
            var pdfFilePath = DependencyService.Get<IPDFConverter>().SafeHTMLToPDF(htmlString, "DCAPAgreement_" + ProviderNameLabel + DateTime.Now.ToString("Mddyyyyhhmmsstt"));

            AnalyticsHelper.Track(UserTapped.DCapAgreementDocumentUpload, PageName);

            // Built before the status message arrives, so the handler uploads against the claim,
            // charge, employee and session current at tap time.
            var claim = new ClaimCommand
            {
                claimId = DcapAgreementDTO.ClaimInformationDTO.ClaimId,
                chargeId = DcapAgreementDTO.ClaimInformationDTO.ChargeId,
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
            };

            ShowMainLoader = true;

            // Removing any earlier subscription first keeps repeated taps from stacking handlers
            // that would each upload the file.
            MessagingCenter.Unsubscribe<string>(this, "PdfStatus");
            MessagingCenter.Subscribe<string>(this, "PdfStatus", async (sender) =>
            {
                // Matches any status string that contains the word, not only an exact value.
                if (sender.Contains("Completed"))
                {
                    try
                    {
                        await Navigation.CurrentPage.Navigation.PushPopupAsync(new CustomLoaderPopup(Strings.DocumentsUploadingMessage));

                        var dcapStream = System.IO.File.Open(pdfFilePath, FileMode.Open);
                        var dcapClaimAgreementDocument = new Models.ClaimDocument(Common.File.FromStreamFile(dcapStream, pdfFilePath));
                        var attachment = await dcapClaimAgreementDocument.GetBytes();
                        // The last argument tells the claim service whether the wrapped document
                        // was detected as a PDF.
                        var uploaded = await _claimService.PostAttachment(claim, attachment, dcapClaimAgreementDocument.Type == Models.ClaimDocumentType.Pdf);

                        if (uploaded)
                        {
                            AnalyticsHelper.Track(SystemAction.DCapAgreementUploadSuccess, PageName);
                            MessagingCenter.Unsubscribe<string>(this, "PdfStatus");
                            await DisplayAlert(Strings.Success, Strings.SignedSuccesfully, Strings.Ok);
                            // Leaves the agreement flow by popping four pages, the same depth
                            // Cancel uses.
                            await Navigation.PopMultipleViewsAsync(4);
                        }
                        else
                        {
                            AnalyticsHelper.Track(SystemAction.DCapAgreementUploadFailure, PageName);
                            MessagingCenter.Unsubscribe<string>(this, "PdfStatus");
                            await DisplayAlert(Strings.Error, Strings.ClaimNotUploaded, Strings.Ok);
                        }

                        // Runs after either upload result to remove the uploading popup pushed
                        // above.
                        await Navigation.CurrentPage.Navigation.PopAllPopupAsync();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // Tries to remove the popup again but ignores any failure of its own.
                            // The error alert below is therefore still shown when the failure
                            // happened before the popup was pushed.
                            await Navigation.CurrentPage.Navigation.PopAllPopupAsync();
                        }
                        catch (Exception) { }

                        MessagingCenter.Unsubscribe<string>(this, "PdfStatus");
                        await DisplayAlert(Strings.Error, Strings.ClaimNotUploaded, Strings.Ok);
                    }
                }
                else
                {
                    MessagingCenter.Unsubscribe<string>(this, "PdfStatus");
                    await DisplayAlert(Strings.Error, Strings.ClaimNotUploaded, Strings.Ok);
                }
            });

            ContinueCommand.CanRun = true;
        }

        private async Task Cancel()
        {
            CancelCommand.CanRun = false;

            var cancel = await DisplayAlert(Strings.Alert, Strings.CancelMessage, Strings.Yes, Strings.No);
            if (cancel)
            {
                await Navigation.PopMultipleViewsAsync(4);
            }

            CancelCommand.CanRun = true;
        }

        public DcapMemberAgreementViewModel(IClaimService claimService, IAccountService accountService, DcapAgreementDTO dcapAgreementDTO)
        {
            _accountService = accountService;
            _claimService = claimService;

            ContinueCommand = new RelayCommand(async () => await Continue());
            CancelCommand = new RelayCommand(async () => await Cancel());
            // Backing fields are set directly, which skips change notification during
            // construction.
            _providerNameLabel = dcapAgreementDTO.ProviderName;

            _claimInformationDTO = dcapAgreementDTO.ClaimInformationDTO;
            DcapAgreementDTO = dcapAgreementDTO;
            // The full name is the first and last name joined by one space. Continue's template
            // rendering reads it from this model.
            DcapAgreementDTO.MemberName = accountService.CurrentUser.FirstName + " " + accountService.CurrentUser.LastName;
        }
    }
}
