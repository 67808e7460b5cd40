using System.Threading.Tasks;
using EvroRa.DTO;

namespace EvroRa.Services.Interface
{
    public interface IEmployeeService
    {
        Task<PersonalInformationDTO> GetProfile(BaseCommand baseCommand);
    }
}
