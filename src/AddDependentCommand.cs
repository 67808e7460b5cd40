/*
 * Wraps a single DependentDTO together with BaseCommand's employee and session identifiers.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class AddDependentCommand : BaseCommand
    {
        public DependentDTO dependent { get; set; }
    }
}
