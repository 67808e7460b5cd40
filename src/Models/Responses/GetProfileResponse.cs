/*
 * API response holding the profile's email and mobile number.
 */
namespace EvroRa.Models.Responses
{
    using EvroRa.Services;

    public class GetProfileResponse : ApiResponse
    {
        public string Email { get; set; }

        public string MobileNumber { get; set; }
    }
}
