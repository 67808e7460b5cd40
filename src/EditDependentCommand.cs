/*
 * Carries one DependentDTO together with BaseCommand's employee and session identifiers.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class EditDependentCommand : BaseCommand
    {
        public DependentDTO dependent { get; set; }
    }
}
