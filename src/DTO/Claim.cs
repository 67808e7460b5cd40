using System;

namespace EvroRa.DTO
{
    /// <summary>
    /// Summary row for one claim. ClaimInformationDTO extends it with detail fields.
    /// </summary>
    public class Claim : BaseDto
    {
        public string ChargeId { get; set; }

        public string ClaimAmount { get; set; }

        public string ClaimId { get; set; }

        public string ClaimIdDecoded { get; set; }

        public string ClaimStatus { get; set; }

        public string DateOfService { get; set; }

        /// <summary>
        /// Holds the service date as a DateTime alongside the DateOfService text, for use where a
        /// real date is needed.
        /// </summary>
        public DateTime DateOfServiceFormatted { get; set; }

        public bool NeedsDocs { get; set; } // Indicates the claim needs documentation.

        /// <summary>
        /// Separate from NeedsDocs, so a claim can need documents and already have some attached.
        /// </summary>
        public bool DocAttached { get; set; }

        public string ProviderName { get; set; }

        public string claimGrouping { get; set; }
    }
}
