using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvroRa.Resources;

namespace EvroRa.DTO
{
    /// <summary>
    /// Extends the Claim summary with payment, provider, service and payee-memo detail, along with
    /// the accounts and documents tied to one claim.
    /// </summary>
    public class ClaimInformationDTO : Claim
    {
        public string PaidAmount { get; set; }

        public string ProviderId { get; set; }

        public string ServiceFor { get; set; }

        public string ServiceForName { get; set; }

        public string ServiceTypeId { get; set; }

        public string ServiceTypeName { get; set; }

        public string SubmitDate { get; set; }

        public string Description { get; set; }

        public string AccountInvoiceNumber { get; set; }

        public string CheckMemo { get; set; }

        /// <summary>
        /// An ObservableCollection raises change notifications when items are added or removed.
        /// </summary>
        public ObservableCollection<EligibleAccounts> EligibleAccounts { get; set; }

        /// <summary>
        /// A public field rather than a property. Json.NET still reads and writes public fields by
        /// default.
        /// </summary>
        public List<ClaimDocs> ClaimDocs;

        public bool CanUploadDocumentation { get; set; }
    }
  
}
