using EvroRa.Models;

namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for one page of an account's transactions, optionally filtered.
    /// </summary>
    public class FetchPaginatedTransactionListCommand : BaseCommand
    {
        public string SavingsAccountId { get; set; }
        public string Filter { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public TransactionAdvancedFilter AdvancedFilter { get; set; }
    }
}
