using System.Threading.Tasks;
using EvroRa.DTO;
using EvroRa.Models.Responses;
using EvroRa.Resources;
using EvroRa.Services.Interface;

namespace EvroRa.Services
{
    /// <summary>
    /// The member's profile at the server.
    /// </summary>
    public class EmployeeService : RestService<EmployeeService>, IEmployeeService
    {
        /// <summary>
        /// The member's email and mobile number; ErrorMessage tells why when the server fails.
        /// </summary>
        public async Task<PersonalInformationDTO> GetProfile(BaseCommand baseCommand)
        {
            var response = await Read<GetProfileResponse>(baseCommand, "employee/profile");
            if (response == null)
                return new PersonalInformationDTO { ErrorMessage = Strings.TimeoutMessage };

            return new PersonalInformationDTO
            {
                EmailAddress = response.Email,
                MobileNumber = response.MobileNumber,
                Status = response.WebSuccessFail,
                ErrorStatus = response.WebSuccessFail,
                ErrorMessage = response.IsSuccessful ? null : response.WebFailException ?? response.WebSuccessFail
            };
        }

        /// <summary>
        /// Saves the member's email and mobile number; null when the server does not answer.
        /// </summary>
        public Task<UpdateProfileResponse> UpdateProfile(UpdatePersonalInformationCommand updatePersonalInformationCommand)
        {
            return Read<UpdateProfileResponse>(updatePersonalInformationCommand, "employee/profile/update");
        }
    }
}
