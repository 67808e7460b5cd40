/*
 * Sends each of a claim's documents to the server through the claim service, one after another,
 * behind a loading popup. Each send carries the signed-in member's employee and session ids with
 * the claim and charge ids. A document whose post returns false goes into the result's Failed
 * list. Once all are tried, the popups close, and any failure is recorded in analytics and shown
 * to the member in a popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Models;
using EvroRa.Pages;
using EvroRa.Pages.Shared;
using EvroRa.Resources;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace EvroRa.Services
{
    /// <summary>
    /// Sends a claim's documents to the server one by one, behind the uploading popup; when one
    /// fails, the member is told that the claim stands without it.
    /// </summary>
    public class UploadService : IUploadService
    {
        private readonly IAccountService _accountService;
        private readonly IClaimService _claimService;

        public UploadService(IAccountService accountService, IClaimService claimService)
        {
            _accountService = accountService;
            _claimService = claimService;
        }

        public async Task<UploadResult> Upload(string claimId, string chargeId, List<ClaimDocument> documents, INavigation navigation, string callerViewModel, string callerMethod)
        {
            var result = new UploadResult();
            // With no documents, no popup is shown and an empty result is returned.
            if (documents == null || documents.Count == 0)
                return result;

            await navigation.PushPopupAsync(new CustomLoaderPopup(Strings.DocumentsUploadingMessage));
            foreach (var document in documents)
            {
                var command = new ClaimCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                    claimId = claimId,
                    chargeId = chargeId
                };

                // The last argument is true only for PDF documents. A false answer does not stop
                // the loop, so later documents are still sent.
                if (!await _claimService.PostAttachmentV2(command, await document.GetBytes(), document.Type == ClaimDocumentType.Pdf))
                    result.Failed.Add(document);
            }
            // This closes every open popup, not just the loader.
            await navigation.PopAllPopupAsync();

            if (result.Failed.Count > 0)
            {
                // The event holds the failure count and the caller names passed in, not which
                // documents failed.
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Upload Attachment Failed", new Dictionary<string, string>
                {
                    { "claimId", claimId },
                    { "failed", result.Failed.Count.ToString() },
                    { "VM", callerViewModel },
                    { "method", callerMethod }
                });
                await navigation.PushPopupAsync(new FailedDocumentUploadPopup(_accountService.CurrentUser.FirstName, claimId));
            }

            return result;
        }
    }
}
