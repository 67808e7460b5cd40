/*
 * Wraps a ClaimInformationDTO with BaseCommand's employee and session identifiers.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class ClaimInformationCommand : BaseCommand
    {
        public ClaimInformationDTO claimInformation { get; set; }
    }
}
