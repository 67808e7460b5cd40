/*
 * One page of transactions with totals; the defaults describe page 1 of 1 with 25 per page, and
 * reading transactions before it is filled gives an empty list.
 */
using System.Collections.Generic;

namespace EvroRa.Models
{
    public class TransactionsHistory
    {
        public long totalCount { get; set; }

        public long totalPages { get; set; } = 1;

        public long page { get; set; } = 1;

        public long pageSize { get; set; } = 25;

        public List<Transaction> transactions { get; set; } = new List<Transaction>();

    }
}
