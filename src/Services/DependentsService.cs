using System.Threading.Tasks;
using EvroRa.DTO;

namespace EvroRa.Services
{
    /// <summary>
    /// Adds, edits and deletes the member's dependents at the server; each answer carries the
    /// dependent as the server keeps it.
    /// </summary>
    public class DependentsService : RestService<DependentsService>, IDependentsService
    {
        public Task<ServiceResponse<DependentDTO>> AddDependent(AddDependentCommand addDependentCommand) => Respond<DependentDTO>(addDependentCommand, "dependents/add");

        public Task<ServiceResponse<DependentDTO>> EditDependent(EditDependentCommand editDependentCommand) => Respond<DependentDTO>(editDependentCommand, "dependents/edit");

        public Task<ServiceResponse<DependentDTO>> DeleteDependent(DeleteDependentCommand deleteDependentCommand) => Respond<DependentDTO>(deleteDependentCommand, "dependents/delete");
    }
}
