/*
 * Wraps a PayeeDTO as providerInfo, alongside BaseCommand's employee and session identifiers.
 */
namespace EvroRa
{
    public class UpdateProviderCommand : BaseCommand
    {
        public DTO.PayeeDTO providerInfo { get; set; }
    }
}
