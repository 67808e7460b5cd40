using System.Collections.Generic;
using Newtonsoft.Json;
using EvroRa.DTO;

namespace EvroRa
{
    /// <summary>
    /// Holds a claim as shown before submission. Amounts and dates are kept as strings.
    /// </summary>
    public class ClaimPreprocessDTO : BaseDto
    {
        #region Private Declarations

        private string _description;
        private string _accountInvoiceNumber;
        private string _checkMemo;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the claim amount.
        /// </summary>
        public string ClaimAmount { get; set; }

        /// <summary>
        /// Gets or sets the date of service.
        /// </summary>
        public string DateOfService { get; set; }

        /// <summary>
        /// Gets or sets the paid amount.
        /// </summary>
        public string PaidAmount { get; set; }

        /// <summary>
        /// Gets or sets the provider name.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// Gets or sets the service type Id.
        /// </summary>
        public string ServiceTypeId { get; set; }

        /// <summary>
        /// Gets or sets the service type Name.
        /// </summary>
        public string ServiceTypeName { get; set; }

        /// <summary>
        /// Gets or sets the service for.
        /// </summary>
        public string ServiceFor { get; set; }

        /// <summary>
        /// Gets or sets the service for id.
        /// </summary>
        public string ServiceForId { get; set; }

        /// <summary>
        /// Kept next to ClaimId as a separate value; nothing in this class converts one into the
        /// other.
        /// </summary>
        public string ClaimIdDecoded { get; set; }

        /// <summary>
        /// The getter never returns null; a stored null is read back as an empty string.
        /// </summary>
        public string Description
        {
            get { return this._description?.ToString() ?? string.Empty; }
            set { this._description = value; }
        }

        public string ServiceCategoryName { get; set; }

        public List<ClaimDocs> ClaimDocs { get; set; }

        /// <summary>
        /// Reads back as an empty string when unset, the same as Description.
        /// </summary>
        public string AccountInvoiceNumber
        {
            get { return this._accountInvoiceNumber?.ToString() ?? string.Empty; }
            set { this._accountInvoiceNumber = value; }
        }
        
        /// <summary>
        /// Reads back as an empty string when unset, the same as Description.
        /// </summary>
        public string CheckMemo
        {
            get { return this._checkMemo?.ToString() ?? string.Empty; }
            set { this._checkMemo = value; }
        }

        public string PayToId { get; set; }

        public string PayToName { get; set; }

        public string ServiceForName { get; set; }
        
        public string ChargeId { get; set; }

        public string ClaimId { get; set; }

        public string LegalText { get; set; }

        /// <summary>
        /// Plain flag with no logic in this class.
        /// </summary>
        public bool NeedsDocs { get; set; }
        #endregion
    }
}
