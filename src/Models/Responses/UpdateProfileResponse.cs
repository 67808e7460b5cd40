/*
 * API response with one flag saying whether the update succeeded.
 */
namespace EvroRa.Models.Responses
{
    using EvroRa.Services;

    public class UpdateProfileResponse : ApiResponse
    {
        public bool UpdatedSuccessfully { get; set; }
    }
}
