using EvroRa.DTO;

namespace EvroRa.Commands
{
    /// <summary>
    /// Saves the member's direct deposit information.
    /// </summary>
    public class SaveDirectDepositInformationCommand : BaseCommand
    {
        public DirectDepositInformationDTO DirectDepositInformation { get; set; }
    }
}
