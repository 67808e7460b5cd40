/*
 * One transaction row, with every text field defaulting to an empty string.
 */
using System;

namespace EvroRa.Models
{
    public class Transaction
    {
        public string claimId { get; set; } = "";
        public string claimIdDecoded { get; set; } = "";
        public string activityDescription { get; set; } = "";
        public string transactionDate { get; set; } = "";
        public string amount { get; set; } = "";
        /// <summary>
        /// The parsed counterpart of transactionDate is not filled from it here and defaults to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime transactionDateFormatted {get;set;}
    }
}
