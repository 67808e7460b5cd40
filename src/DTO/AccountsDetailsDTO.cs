/*
 * Holds one account history entry and keeps its date both as text and as a DateTime.
 */
using System;

namespace EvroRa.DTO
{
    public class AccountsDetailsDTO : BaseDto
    {
        public string EntryName { get; set; }
        public string EntryDate { get; set; }
        public string EntryBalance { get; set; }
        public string ClaimId { get; set; }
        public DateTime EntryDateFormatted { get; set; }
    }
}
