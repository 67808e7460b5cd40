/*
 * Declares the claim operations. Four settable properties hold claim state: details, preprocess
 * data, prefill data and the claims list. Async calls fetch claim lists, details and documents,
 * add payees and dependents, post attachments, update providers and submit claims. The nine calls
 * from ServiceTypes to ClaimSubmitMultipay have the same signatures as the matching calls on
 * IDataService.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Enums;

namespace EvroRa.Services
{
    /// <summary>
    /// Claims: the list, details, documents and the submit steps (ClaimService).
    /// </summary>
    public interface IClaimService
    {
        ClaimInformationDTO ClaimDetails { get; set; }
        ClaimPreprocessDTO ClaimPreprocess { get; set; }
        ClaimPrefillDTO ClaimPrefillData { get; set; }
        /// <summary>
        /// As an ObservableCollection, it notifies bindings when items are added or removed;
        /// assigning a new collection through the setter is a separate change.
        /// </summary>
        ObservableCollection<Claim> ClaimsList { get; set; }

        Task<ServiceTypeListDTO> ServiceTypes(ServiceTypeCommand serviceTypeCommand);
        Task<ClaimPrefillDTO> ClaimPrefill(BaseCommand baseCommand);
        Task<PayeeDTO> AddPayee(AddNewPayeeCommand addNewPayeeCommand);
        Task<DependentDTO> AddDependent(AddDependentCommand addDependentCommand);
        /// <summary>
        /// The bytes are the attachment's content, and isPdf defaults to false; PostAttachmentV2
        /// has the same signature.
        /// </summary>
        Task<bool> PostAttachment(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false);
        Task<bool> PostAttachmentV2(ClaimCommand claimCommand, byte[] bytes, bool isPdf = false);
        Task<PayeeDTO> ProviderInfo(UpdateProviderCommand updateProviderCommand);
        Task<PayeeDTO> ProviderUpdate(UpdateProviderCommand updateProviderCommand);
        Task<ClaimInformationDTO> ClaimSubmitMultipay(ClaimInformationCommand claimInformationCommand);
        /// <summary>
        /// The result is keyed by an int, and each key holds a list of documents.
        /// </summary>
        Task<Dictionary<int, IList<ClaimDocumentDTO>>> FetchClaimDocuments(FetchClaimDocumentsCommand fetchClaimDocumentsCommand);
        /// <summary>
        /// The three list fetches take the same command type and return the same list DTO.
        /// </summary>
        Task<ClaimsListDTO> FetchClaimsList(FetchClaimsListCommand fetchClaimsListCommand);
        Task<ClaimsListDTO> FetchActionRequiredClaimsList(FetchClaimsListCommand fetchClaimsListCommand);
        Task<ClaimsListDTO> FetchUnsubmittedClaimsList(FetchClaimsListCommand fetchClaimsListCommand);
        /// <summary>
        /// The preprocess DTO is passed in and a preprocess DTO comes back, along with the submit
        /// options chosen from the enum.
        /// </summary>
        Task<ClaimPreprocessDTO> SubmitClaim(SubmitClaimCommand submitClaimCommand, ClaimSubmitOptions claimSubmitOptions, ClaimPreprocessDTO claimPreprocessDTO);
        Task<ClaimInformationDTO> FetchClaimDetails(ClaimCommand claimCommand);
    }
}
