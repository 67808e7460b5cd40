/*
 * API response shape for one claim, with amounts, dates, ids and status all kept as strings
 * instead of parsed types.
 */
namespace EvroRa.Models.Responses {
    using System.Collections.Generic;

    using EvroRa.DTO;
    using EvroRa.Services;

    public class ClaimResponse : ApiResponse
    {
        public string ChargeId { get; set; }

        public string ClaimAmount { get; set; }

        public string ClaimId { get; set; }

        public string ClaimStatus { get; set; }

        public string DateOfService { get; set; }

        /// <summary>
        /// Kept as text, unlike the bool flag DocUploadSuppressed.
        /// </summary>
        public string NeedsDocs { get; set; }

        public string PaidAmount { get; set; }

        public string ProviderName { get; set; }
        public string ProviderId { get; set; }

        public string ServiceFor { get; set; }

        public string ServiceTypeId { get; set; }

        public string ServiceTypeName { get; set; }

        public string SubmitDate { get; set; }

        /// <summary>
        /// Nested entries, each an EligibleAccountResponse with an account name, id and balance.
        /// </summary>
        public IEnumerable<EligibleAccountResponse> EligibleAccount { get; set; }

        public string CtpPayeeOption { get; set; }

        public string Description { get; set; }

        public string AccountInvoiceNumber { get; set; }

        public string CheckMemo { get; set; }

        /// <summary>
        /// Nullable, so an absent value stays distinct from false.
        /// </summary>
        public bool? DocUploadSuppressed { get; set; }
    }
}
