/*
 * Adds an account identifier to BaseCommand's employee and session identifiers.
 */
namespace EvroRa
{
    public class AccountsDetailsCommand : BaseCommand
    {
        public string accountId { get; set; }
    }
}
