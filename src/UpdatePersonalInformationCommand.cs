/*
 * Wraps a PersonalInformationDTO with BaseCommand's employee and session identifiers.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class UpdatePersonalInformationCommand : BaseCommand
    {
        public PersonalInformationDTO PersonalInformation { get; set; }
    }
}
