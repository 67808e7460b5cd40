/*
 * API response that maps integer keys to lists of ClaimDocumentDTO entries.
 */
namespace EvroRa.Models.Responses {
    using System.Collections.Generic;

    using EvroRa.DTO;
    using EvroRa.Services;

    public class FetchClaimDocumentsResponse : ApiResponse
    {
        public Dictionary<int, IList<ClaimDocumentDTO>> ClaimDocuments { get; set; }
    }
}
