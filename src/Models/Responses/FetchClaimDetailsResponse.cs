/*
 * Bundles a claim, a provider-update flag and the claim's document entries into one API response.
 */
namespace EvroRa.Models.Responses {
    using System.Collections.Generic;

    using EvroRa.DTO;
    using EvroRa.Services;

    public class FetchClaimDetailsResponse : ApiResponse
    {
        public ClaimResponse Claim { get; set; }

        public bool ProviderUpdate { get; set; }

        public List<ClaimDocsResponse> ClaimDocs { get; set; }
    }
}
