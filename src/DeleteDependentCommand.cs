/*
 * Carries one DependentDTO alongside BaseCommand's employee and session identifiers.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class DeleteDependentCommand : BaseCommand
    {
        public DependentDTO dependent { get; set; }
    }
}
