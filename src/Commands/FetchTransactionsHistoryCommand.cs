namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for one page of an account's transactions.
    /// </summary>
    public class FetchTransactionsHistoryCommand : BaseCommand
    {
        public string SavingsAccountId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
}
