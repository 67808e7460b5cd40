/*
 * API response holding a status flag and whether the card is valid.
 */
namespace EvroRa.Models.Responses
{
    using EvroRa.Services;

    public class CardValidationResponse : ApiResponse
    {
        public bool Status { get; set; }

        public bool IsCardValid { get; set; }
    }
}
