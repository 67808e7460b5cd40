/*
 * Names a dependent by id, alongside BaseCommand's employee and session identifiers.
 */
namespace EvroRa
{
    public class AddPaymentCardHolderCommand : BaseCommand
    {
        public string DependentId { get; set; }
    }
}
