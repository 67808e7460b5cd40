namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for the documents of one claim.
    /// </summary>
    public class FetchClaimDocumentsCommand : BaseCommand
    {
        public long ClaimId { get; set; }
    }
}
