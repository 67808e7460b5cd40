using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// Values used to prefill a new claim: the payee and pay-to address, the reimbursement method,
    /// and the dependents and payees to choose from.
    /// </summary>
    public class ClaimPrefillDTO : BaseDto
    {
        public bool OnlineBillPay { get; set; }

        public string PayeeId { get; set; }

        public string PayToAddress1 { get; set; }

        public string PayToCity { get; set; }

        public string PayToState { get; set; }

        public string PayToZipcode { get; set; }

        public string ReimbursementMethod { get; set; }

        /// <summary>
        /// Reuses DependentDTO, so the display text comes from its Name and ServiceForName.
        /// </summary>
        public List<DependentDTO> ServiceFors { get; set; }

        public List<PayeeDTO> Payees { get; set; }
    }
}
