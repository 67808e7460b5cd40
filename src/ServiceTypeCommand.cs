/*
 * Adds a date of service, kept as a string, to BaseCommand's identifiers.
 */
namespace EvroRa
{
    public class ServiceTypeCommand : BaseCommand
    {
        public string DateOfService { get; set; }
    }
}
