using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Common;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;
using Xamarin.Essentials;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Base for the screens that attach documents to a claim (claim details, payment step 2): the
    /// attachment sheet (take photo, pick photo, documents), getting the photo or file from the
    /// phone, the size check and the reminder that a claim without documents may need them. What
    /// is done with a received photo or file is up to the derived class (OnPhotoReceived,
    /// OnDocumentReceived).
    /// </summary>
    public abstract class ClaimViewModelBase : AppViewModel
    {
        /// <summary>
        /// The largest file accepted as a claim document: 10 MB.
        /// </summary>
        protected const long MaxFileSize = 10 * 1024 * 1024;

        /// <summary>
        /// The feature flags, set by the derived class.
        /// </summary>
        protected IFeatureFlagManager FeatureFlagManager { get; set; }

        /// <summary>
        /// Shows the attachment sheet; the derived class sets it to call ShowAttachmentActionSheet.
        /// </summary>
        public RelayCommand ShowAttachmentActionSheetCommand { get; protected set; }

        /// <summary>
        /// Gets a photo or file for the choice given; the derived class sets it to call
        /// AttachDocument.
        /// </summary>
        public RelayCommand<AttachmentAction> AttachDocumentCommand { get; protected set; }

        /// <summary>
        /// Offers the ways to attach a document and runs AttachDocumentCommand with the one chosen;
        /// cancelling does nothing. When showDocumentsWarning is set, the member is first told when
        /// the documents added are sent. Nothing is offered when the employer does not allow
        /// uploads in the app.
        /// </summary>
        protected async Task ShowAttachmentActionSheet(IAccountService accountService, bool showDocumentsWarning = false)
        {
            if (accountService?.EmployerSettings?.DisableDocumentUpload == true)
            {
                return;
            }

            ShowAttachmentActionSheetCommand.CanRun = false;

            if (showDocumentsWarning)
            {
                await DisplayAlert(Strings.Warning, Strings.AttachDocumentsWarning, Strings.Ok);
            }

            // The token source is published globally so other code (the idle timeout) can close
            // the sheet.
            var source = new CancellationTokenSource();
            Keys.actionSheetCancellationTokenSource = source;

            string choice = null;
            try
            {
                choice = await Dialogs.ActionSheetAsync(Strings.AddDocument, Strings.CancelMinus, null, source.Token,
                    Strings.TakePhoto, Strings.PickPhoto, Strings.Documents);
            }
            catch (OperationCanceledException ex)
            {
                _log.Debug(ex);
            }

            ShowAttachmentActionSheetCommand.CanRun = true;

            AttachmentAction action;
            if (choice == Strings.TakePhoto)
            {
                action = AttachmentAction.TakePhoto;
            }
            else if (choice == Strings.PickPhoto)
            {
                action = AttachmentAction.PickPhoto;
            }
            else if (choice == Strings.Documents)
            {
                action = AttachmentAction.Documents;
            }
            else
            {
                return;
            }

            if (AttachDocumentCommand?.CanRun == true)
            {
                AttachDocumentCommand.Execute(action);
            }
        }

        /// <summary>
        /// Asks the phone for a photo (camera or photos) or a document file and hands it to
        /// OnPhotoReceived or OnDocumentReceived. A cancelled pick does nothing; a failed one shows
        /// AddDocumentError.
        /// </summary>
        protected async Task AttachDocument(AttachmentAction attachmentAction)
        {
            FileResult fileResult;
            try
            {
                switch (attachmentAction)
                {
                    case AttachmentAction.TakePhoto:
                        fileResult = await MediaPicker.CapturePhotoAsync();
                        break;
                    case AttachmentAction.PickPhoto:
                        fileResult = await MediaPicker.PickPhotoAsync();
                        break;
                    default:
                        fileResult = await FilePicker.PickAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                ShowError(Strings.AddDocumentError);
                return;
            }

            if (fileResult == null)
            {
                return;
            }

            if (attachmentAction == AttachmentAction.Documents)
            {
                await OnDocumentReceived(fileResult);
            }
            else
            {
                await OnPhotoReceived(new List<string> { fileResult.FullPath }, false);
            }
        }

        /// <summary>
        /// True when the file is no larger than MaxFileSize.
        /// </summary>
        protected async Task<bool> CheckFileSize(FileResult fileResult)
        {
            using (var stream = await fileResult.OpenReadAsync())
            {
                return stream.Length <= MaxFileSize;
            }
        }

        /// <summary>
        /// Before a claim goes on with no documents attached (and the employer allows uploads in
        /// the app), tells the member it may need documents; then runs next. Its argument says
        /// whether the reminder was shown.
        /// </summary>
        protected async Task DisplayDocsRequiredIfNeed(IAccountService accountService, int documentsCount, Func<bool, Task> next)
        {
            var showReminder = documentsCount == 0 && accountService?.EmployerSettings?.DisableDocumentUpload != true;

            if (showReminder)
            {
                await DisplayAlert(Strings.Warning, Strings.DocumentsRequiredMessage, Strings.Ok);
            }

            await next(showReminder);
        }

        /// <summary>
        /// A document file was picked.
        /// </summary>
        protected abstract Task OnDocumentReceived(FileResult fileResult);

        /// <summary>
        /// Photos were taken or picked (full paths), or receipt images chosen (addresses, with
        /// isReceipt set).
        /// </summary>
        protected abstract Task OnPhotoReceived(List<string> images, bool isReceipt = false);
    }
}
