namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for the member's accounts overview.
    /// </summary>
    public class FetchAccountsCommand : BaseCommand
    {
        public bool GetAllAccounts { get; set; }
    }
}
