using System.Collections.Generic;
using EvroRa.Models;

namespace EvroRa.DTO
{
    /// <summary>
    /// One page of transaction history, with the same paging and result fields and defaults as
    /// ClaimsListDTO.
    /// </summary>
    public class PaginatedTransactionListDTO : BaseDto
    {
        public long TotalCount { get; set; }

        public long TotalPages { get; set; } = 1;

        public long Page { get; set; } = 1;

        public long PageSize { get; set; } = 25; // Default to 25

        public string WebSuccessFail { get; set; }

        public string ResultStatus { get; set; }

        public string ResultErrorMessage { get; set; }

        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Starts as an empty list, so a missing list reads as zero items instead of null.
        /// </summary>
        public List<Transaction> AccountDetailHistory { get; set; } = new List<Transaction>();
    }
}
