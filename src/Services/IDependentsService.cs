/*
 * Declares add, edit and delete for dependents. Each call wraps its DependentDTO in a
 * ServiceResponse, unlike IClaimService.AddDependent.
 */
using System.Threading.Tasks;
using EvroRa.DTO;

namespace EvroRa.Services
{
    public interface IDependentsService
    {
        Task<ServiceResponse<DependentDTO>> AddDependent(AddDependentCommand addDependentCommand);
        Task<ServiceResponse<DependentDTO>> EditDependent(EditDependentCommand editDependentCommand);
        Task<ServiceResponse<DependentDTO>> DeleteDependent(DeleteDependentCommand deleteDependentCommand);
    }
}
