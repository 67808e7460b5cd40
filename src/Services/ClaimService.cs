/*
 * Wraps claim-related server calls and turns their results into the DTOs the app uses. Some
 * methods pass straight through to IDataService. The list, documents, submit and details calls go
 * through the inherited Read with a relative endpoint path and map the response types defined at
 * the bottom. These Read-based methods catch exceptions, log them, and return an empty, default or
 * partly filled object instead of throwing. In SubmitClaim and FetchClaimDetails, only a
 * WebSuccessFail of "A000" leads to copying the response fields. ClaimDetails is state kept across
 * calls, and ProviderUpdate writes into it.
 */
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Models.Responses;
using EvroRa.Resources;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

namespace EvroRa.Services
{
    public class ClaimService : RestService<ClaimService>, IClaimService
    {
        /// <summary>
        /// All the pass-through methods delegate to this service and add nothing except the
        /// ProviderId write in ProviderUpdate.
        /// </summary>
        private readonly IDataService _dataService;

        /// <summary>
        /// ProviderUpdate writes into this object, so it must be assigned before that call whenever
        /// the response can carry a PayeeId. FetchClaimDetails builds a new DTO each time and does
        /// not set this property.
        /// </summary>
        public ClaimInformationDTO ClaimDetails { get; set; }
        public ClaimPreprocessDTO ClaimPreprocess { get; set; }
        public ClaimPrefillDTO ClaimPrefillData { get; set; }
        public ObservableCollection<Claim> ClaimsList { get; set; }

        public ClaimService(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<ServiceTypeListDTO> ServiceTypes(ServiceTypeCommand serviceTypeCommand)
        {
            ServiceTypeListDTO response = await _dataService.ServiceTypes(serviceTypeCommand);
            return response;
        }

        public async Task<ClaimPrefillDTO> ClaimPrefill(BaseCommand baseCommand)
        {
            ClaimPrefillDTO response = await _dataService.ClaimPrefill(baseCommand);
            return response;
        }

        public async Task<PayeeDTO> AddPayee(AddNewPayeeCommand addNewPayeeCommand)
        {
            PayeeDTO response = await _dataService.AddPayee(addNewPayeeCommand);
            return response;
        }

        public async Task<DependentDTO> AddDependent(AddDependentCommand addDependentCommand)
        {
            DependentDTO response = await _dataService.AddDependent(addDependentCommand);
            return response;
        }

        public async Task<bool> PostAttachment(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false)
        {
            bool response = await _dataService.PostAttachment(claimCommand, bytes, isPdf);
            return response;
        }

        public async Task<bool> PostAttachmentV2(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false)
        {
            bool response = await _dataService.PostAttachmentV2(claimCommand, bytes, isPdf);
            return response;
        }

        public async Task<PayeeDTO> ProviderInfo(UpdateProviderCommand updateProviderCommand)
        {
            PayeeDTO response = await _dataService.ProviderInfo(updateProviderCommand);
            return response;
        }

        /// <summary>
        /// Besides returning the service result, this copies a non-null PayeeId into
        /// ClaimDetails.ProviderId, so ClaimDetails keeps the updated provider. A null response, or
        /// a null ClaimDetails when a PayeeId is present, throws to the caller because nothing here
        /// catches it.
        /// </summary>
        public async Task<PayeeDTO> ProviderUpdate(UpdateProviderCommand updateProviderCommand)
        {
            PayeeDTO response = await _dataService.ProviderUpdate(updateProviderCommand);

            if (response.PayeeId != null)
                ClaimDetails.ProviderId = response.PayeeId;

            return response;
        }

        public async Task<ClaimInformationDTO> ClaimSubmitMultipay(ClaimInformationCommand claimInformationCommand)
        {
            ClaimInformationDTO response = await _dataService.ClaimSubmitMultipay(claimInformationCommand);
            return response;
        }

        /// <summary>
        /// The result starts as an empty dictionary, so a failed read or a null response ends up as
        /// a logged error and an empty map rather than an exception. Whatever dictionary the
        /// response holds, null included, replaces it on success.
        /// </summary>
        public async Task<Dictionary<int, IList<ClaimDocumentDTO>>> FetchClaimDocuments(FetchClaimDocumentsCommand fetchClaimDocumentsCommand)
        {
            var claimDocuments = new Dictionary<int, IList<ClaimDocumentDTO>>();
            try
            {
                FetchClaimDocumentsResponse webResponse = await Read<FetchClaimDocumentsResponse>(fetchClaimDocumentsCommand, "documents/list");
                claimDocuments = webResponse.ClaimDocuments;
            }
            catch (Exception e)
            {
                LogFactory.Get(this).Error("Error fetching claim documents: " + e.Message);
            }
            return claimDocuments;
        }

        /// <summary>
        /// If the read succeeds, each FetchClaimResponse is converted with ToClaim and combined
        /// with the paging and status fields from the response. If anything throws, the freshly
        /// constructed ClaimsListDTO is returned unchanged.
        /// </summary>
        public async Task<ClaimsListDTO> FetchClaimsList(FetchClaimsListCommand fetchClaimsListCommand)
        {
            ClaimsListDTO claimsList = new ClaimsListDTO();
            try
            {
                FetchClaimsListResponse webResponse = await Read<FetchClaimsListResponse>(fetchClaimsListCommand, "list");
                List<Claim> response = new List<Claim>();
                // This check only guards the loop. A null webResponse still reaches the
                // initializer below, throws there, and ends in the catch, which returns the
                // default DTO.
                if (webResponse != null && webResponse.claims != null)
                {
                    foreach (FetchClaimResponse claim in webResponse.claims)
                    {
                        response.Add(claim.ToClaim());
                    }
                }

                claimsList = new ClaimsListDTO
                {
                    ClaimsList = response,
                    TotalPages = webResponse.totalPages,
                    TotalCount = webResponse.totalCount,
                    Page = webResponse.page,
                    PageSize = webResponse.pageSize,
                    WebSuccessFail = webResponse.WebSuccessFail,
                    ResultStatus = webResponse.ResultStatus,
                    ResultErrorMessage = webResponse.ResultErrorMessage,
                    IsSuccessful = webResponse.IsSuccessful
                };
            }
            catch (Exception e)
            {
                LogFactory.Get(this).Error("Error fetching claims list: " + e.Message);
                // Sends the exception to App Center Crashes along with the command's employee id,
                // filter and paging values, so a failed page can be matched to the request that
                // caused it.
                Crashes.TrackError(e, new Dictionary<string, string> {
                    {"FetchClaimsList.employeeId", fetchClaimsListCommand.employeeId},
                    {"FetchClaimsList.Filter", fetchClaimsListCommand.Filter},
                    {"FetchClaimsList.Page", $"{fetchClaimsListCommand.Page}"},
                    {"FetchClaimsList.PageSize", $"{fetchClaimsListCommand.PageSize}"}
                });
            }
            return claimsList;
        }

        /// <summary>
        /// This sets Filter on the caller's own command object, so the filter stays on that object
        /// after the call. A null command is passed on to FetchClaimsList unchanged.
        /// </summary>
        public Task<ClaimsListDTO> FetchActionRequiredClaimsList(FetchClaimsListCommand fetchClaimsListCommand)
        {
            if (fetchClaimsListCommand != null)
            {
                fetchClaimsListCommand.Filter = "Action Required";
            }

            return FetchClaimsList(fetchClaimsListCommand);
        }

        /// <summary>
        /// Works the same way as FetchActionRequiredClaimsList but sets a different filter. Reusing
        /// one command object for both calls leaves the filter from whichever call ran last.
        /// </summary>
        public Task<ClaimsListDTO> FetchUnsubmittedClaimsList(FetchClaimsListCommand fetchClaimsListCommand)
        {
            if (fetchClaimsListCommand != null)
            {
                fetchClaimsListCommand.Filter = "Unsubmitted";
            }

            return FetchClaimsList(fetchClaimsListCommand);
        }

        /// <summary>
        /// Builds the submit command from the preprocess DTO, posts it to "submit", and records the
        /// outcome on that same DTO instance, which is also the return value. The caller's
        /// claimPreprocessDTO is therefore changed in place.
        /// </summary>
        public async Task<ClaimPreprocessDTO> SubmitClaim(
            SubmitClaimCommand submitClaimCommand,
            ClaimSubmitOptions claimSubmitOptions,
            ClaimPreprocessDTO claimPreprocessDTO)
        {
            // This is a second reference to the caller's object, not a copy, so every write below
            // is visible through claimPreprocessDTO as well.
            var preprocessedClaim = claimPreprocessDTO;

            // The enum is sent as its integer value.
            submitClaimCommand.ClaimSubmitOption = (int)claimSubmitOptions;
            submitClaimCommand.DateOfService = claimPreprocessDTO.DateOfService;
            submitClaimCommand.Description = WebUtility.HtmlEncode(claimPreprocessDTO.Description);
            submitClaimCommand.ServiceForId = WebUtility.HtmlEncode(claimPreprocessDTO.ServiceFor);
            submitClaimCommand.ServiceTypeId = claimPreprocessDTO.ServiceTypeId;
            submitClaimCommand.VendorName = WebUtility.HtmlEncode(claimPreprocessDTO.ProviderName);
            // Strips currency formatting so the server receives a plain number; for example
            // "$1,234.50" becomes "1234.50". This line runs before the try, so a null ClaimAmount
            // or a null DTO throws to the caller instead of being turned into an ErrorMessage.
            submitClaimCommand.ClaimAmount = claimPreprocessDTO.ClaimAmount.Replace("$", "").Replace(",","");

            // Each optional value is copied only when it is non-empty, so anything already set on
            // the command is kept when the DTO has no value for it.
            if (!string.IsNullOrEmpty(claimPreprocessDTO.ClaimId))
            {
                submitClaimCommand.ClaimId = claimPreprocessDTO.ClaimId;
            }

            if (!string.IsNullOrEmpty(claimPreprocessDTO.ChargeId))
            {
                submitClaimCommand.ChargeId = claimPreprocessDTO.ChargeId;
            }

            if (!string.IsNullOrEmpty(claimPreprocessDTO.PayToId))
            {
                submitClaimCommand.PayToId = claimPreprocessDTO.PayToId;
            }

            if (!string.IsNullOrEmpty(claimPreprocessDTO.Description))
            {
                submitClaimCommand.Description = claimPreprocessDTO.Description;
            }

            if (!string.IsNullOrEmpty(claimPreprocessDTO.AccountInvoiceNumber))
            {
                submitClaimCommand.AccountInvoiceNumber = claimPreprocessDTO.AccountInvoiceNumber;
            }

            if (!string.IsNullOrEmpty(claimPreprocessDTO.CheckMemo))
            {
                submitClaimCommand.CheckMemo = claimPreprocessDTO.CheckMemo;
            }

            try
            {
                // The three failure outcomes are told apart through ErrorMessage. A null response
                // gives the timeout text. A non-"A000" status gives the server-error text with the
                // status code appended. An exception gives the server-error text alone.
                SubmitClaimResponse webResponse = await Read<SubmitClaimResponse>(submitClaimCommand, "submit");

                if (webResponse != null)
                {
                    preprocessedClaim.Status = webResponse.WebSuccessFail;
                    // A null status code throws here after Status was already written; the
                    // exception is logged and the returned object carries an error message.
                    if ((webResponse.WebSuccessFail).Equals("A000"))
                    {
                        // ClaimId and ChargeId are replaced only when the response carries them,
                        // so values the DTO already had survive a response that omits them.
                        if (webResponse.ClaimId != null)
                        {
                            preprocessedClaim.ClaimId = webResponse.ClaimId;
                            // ClaimIdDecoded is derived from the same id and set together with
                            // ClaimId, so the two never disagree.
                            preprocessedClaim.ClaimIdDecoded = DecodeClaims.DecodeClaimId(webResponse.ClaimId);
                        }

                        if (webResponse.ChargeId != null)
                        {
                            preprocessedClaim.ChargeId = webResponse.ChargeId;
                        }

                        preprocessedClaim.LegalText = webResponse.LegalText;
                        preprocessedClaim.NeedsDocs = webResponse.DocumentsNeeded;
                    }
                    else
                    {
                        preprocessedClaim.ErrorMessage = Strings.ServerReturnError + webResponse.WebSuccessFail;
                        preprocessedClaim.ErrorLegalText = webResponse.LegalText;
                    }
                }
                else
                {
                    preprocessedClaim.ErrorMessage = Strings.TimeoutMessage;
                }
            }
            catch (Exception e)
            {
                LogFactory.Get(this).Error("Error submitting claim: " + e.Message);
                preprocessedClaim.ErrorMessage = Strings.ServerReturnError;
            }

            return preprocessedClaim;
        }

        /// <summary>
        /// Reads "details" and maps the claim, its eligible accounts and its documents into a new
        /// ClaimInformationDTO. An exception is only logged, so the caller may get a partly filled
        /// DTO with no ErrorMessage set.
        /// </summary>
        public async Task<ClaimInformationDTO> FetchClaimDetails(ClaimCommand claimCommand)
        {
            ClaimInformationDTO claimDetails = new ClaimInformationDTO();
            try
            {
                FetchClaimDetailsResponse webResponse = await Read<FetchClaimDetailsResponse>(claimCommand, "details");

                if (webResponse != null)
                {
                    claimDetails.Status = webResponse.WebSuccessFail;
                    if ((webResponse.WebSuccessFail).Equals("A000"))
                    {
                        ClaimResponse claim = webResponse.Claim;

                        claimDetails.ChargeId = claim.ChargeId;
                        claimDetails.ClaimAmount = claim.ClaimAmount;
                        claimDetails.ClaimId = claim.ClaimId;
                        claimDetails.ClaimIdDecoded = DecodeClaims.DecodeClaimId(claim.ClaimId);
                        claimDetails.ClaimStatus = claim.ClaimStatus;
                        claimDetails.DateOfService = claim.DateOfService;
                        // NeedsDocs becomes true only for exactly "Y". A null value throws here
                        // and ends in the catch, leaving the later fields unset.
                        claimDetails.NeedsDocs = (claim.NeedsDocs).Equals("Y");
                        claimDetails.PaidAmount = claim.PaidAmount;
                        claimDetails.ProviderName = claim.ProviderName;
                        claimDetails.ProviderId = claim.ProviderId;
                        claimDetails.ServiceForName = claim.ServiceFor;
                        claimDetails.ServiceTypeId = claim.ServiceTypeId;
                        claimDetails.ServiceTypeName = claim.ServiceTypeName;
                        claimDetails.SubmitDate = claim.SubmitDate;
                        claimDetails.Description = claim.Description;
                        claimDetails.AccountInvoiceNumber = claim.AccountInvoiceNumber;
                        claimDetails.CheckMemo = claim.CheckMemo;
                        // A missing suppression flag counts as suppressed: null gives !true, which
                        // is false; false gives true; true gives false.
                        claimDetails.CanUploadDocumentation = !(claim.DocUploadSuppressed ?? true);

                        var eligibleAccounts = new ObservableCollection<EligibleAccounts>();
                        if (claim.EligibleAccount != null)
                        {
                            foreach (EligibleAccountResponse account in claim.EligibleAccount)
                            {
                                // Each account starts with a paid amount of "$0.00" and the
                                // standard balance label.
                                EligibleAccounts eligibleAccount = new EligibleAccounts
                                {
                                    AccountBalance = account.Balance,
                                    SavingsAccountId = account.SavingsAccountId,
                                    SavingsAccountName = account.SavingsAccountName,
                                    PaidAmount = "$0.00",
                                    BalanceText = Strings.Balance
                                };
                                eligibleAccounts.Add(eligibleAccount);

                                // An account named exactly "PBA" has its balance and balance label
                                // replaced with a single space, so no balance is shown for it. A
                                // null account name throws and ends the mapping through the catch.
                                if (eligibleAccounts[eligibleAccounts.Count - 1].SavingsAccountName.Equals("PBA"))
                                {
                                    eligibleAccounts[eligibleAccounts.Count - 1].AccountBalance = " ";
                                    eligibleAccounts[eligibleAccounts.Count - 1].BalanceText = " ";
                                }
                            }
                        }

                        claimDetails.EligibleAccounts = eligibleAccounts;

                        var claimDocs = new List<ClaimDocs>();
                        if (webResponse.ClaimDocs != null)
                        {
                            foreach (ClaimDocsResponse doc in webResponse.ClaimDocs)
                            {
                                ClaimDocs claimDoc = new ClaimDocs
                                {
                                    imageId = doc.ImageID,
                                    numberOfDocs = doc.NumberOfDocs,
                                    recievedDate = doc.RecievedDate,
                                    receivedDateFormatted = Convert.ToDateTime(doc.RecievedDate, CultureInfo.InvariantCulture)
                                };
                                claimDocs.Add(claimDoc);
                            }
                        }

                        claimDetails.ClaimDocs = claimDocs;
                    }
                    else
                    {
                        claimDetails.ErrorMessage = Strings.ServerReturnError + webResponse.WebSuccessFail;
                    }
                }
                else
                {
                    claimDetails.ErrorMessage = Strings.TimeoutMessage;
                }
            }
            catch (Exception e)
            {
                LogFactory.Get(this).Error("Error fetching claim: " + e.Message);
            }

            return claimDetails;
        }

        #region Nested
        /// <summary>
        /// These defaults apply when the response leaves a field out: one page of size 25 starting
        /// at page 1, with an empty claims list. An explicit null for claims still gives null,
        /// which is why FetchClaimsList checks for it.
        /// </summary>
        private class FetchClaimsListResponse : ApiResponse
        {
            public long totalPages { get; set; } = 1;
            public long totalCount { get; set; }
            public long page { get; set; } = 1;
            public long pageSize { get; set; } = 25;
            public List<FetchClaimResponse> claims { get; set; } = new List<FetchClaimResponse>();
        }

        /// <summary>
        /// Deserialization shape of one claim-list entry. All values stay as strings until ToClaim
        /// converts them.
        /// </summary>
        private class FetchClaimResponse : ApiResponse
        {
            public string claimId { get; set; }
            public string chargeId { get; set; }
            public string dateOfService { get; set; }
            public string providerName { get; set; }
            public string claimAmount { get; set; }
            public string claimStatus { get; set; }
            public string needsDocs { get; set; }
            public string docAttached { get; set; }
            public string claimGrouping { get; set; }

            /// <summary>
            /// Converts raw strings into a Claim. The "Y" flags become booleans, where null or any
            /// other value gives false. A claimGrouping equal to "not applicable" in any letter
            /// case, such as "Not Applicable", becomes an empty string, and a null id gives an
            /// empty decoded id.
            /// </summary>
            public Claim ToClaim()
            {
                var c = new Claim
                {
                    ClaimId = claimId,
                    ClaimIdDecoded = claimId != null ? DecodeClaims.DecodeClaimId(claimId) : "",
                    ChargeId = chargeId,
                    DateOfService = dateOfService,
                    ProviderName = providerName,
                    ClaimAmount = claimAmount,
                    ClaimStatus = claimStatus,
                    NeedsDocs = (needsDocs != null && needsDocs.Equals("Y")),
                    DocAttached = (docAttached != null && docAttached.Equals("Y")),
                    claimGrouping = claimGrouping != null && !claimGrouping.ToLower().Equals("not applicable") ? claimGrouping : ""
                };
                // The exact format needs two-digit month and day, so a one-digit month or any
                // other layout fails to parse. In that case today's date is used, so the formatted
                // date is always set.
                if (DateTime.TryParseExact(dateOfService, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                {
                    c.DateOfServiceFormatted = result;
                }
                else
                {
                    c.DateOfServiceFormatted = DateTime.Today.Date;
                }
                return c;
            }
        }
        #endregion
    }
}
