/*
 * Identifies a claim, a charge and a source string, plus BaseCommand's identifiers.
 */
namespace EvroRa
{
    public class ClaimCommand : BaseCommand
    {
        public string claimId { get; set; }

        public string chargeId { get; set; }

        public string source { get; set; }
    }
}
