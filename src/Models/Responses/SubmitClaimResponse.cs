/*
 * API response for a submitted claim: its ids, whether documents are needed, and legal text.
 */
namespace EvroRa.Models.Responses
{
    using EvroRa.Services;

    public class SubmitClaimResponse : ApiResponse
    {
        public string ClaimId { get; set; }

        public string ChargeId { get; set; }

        public bool DocumentsNeeded { get; set; }

        public string LegalText { get; set; }
    }
}
