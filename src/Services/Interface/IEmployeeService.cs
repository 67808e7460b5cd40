/*
 * Declares reading the profile as a PersonalInformationDTO and sending updates, which answer with
 * an UpdateProfileResponse.
 */
using System.Threading.Tasks;
using EvroRa.DTO;
using EvroRa.Models.Responses;

namespace EvroRa.Services.Interface
{
    public interface IEmployeeService
    {
        Task<PersonalInformationDTO> GetProfile(BaseCommand baseCommand);
        Task<UpdateProfileResponse> UpdateProfile(UpdatePersonalInformationCommand updatePersonalInformationCommand);
    }
}
