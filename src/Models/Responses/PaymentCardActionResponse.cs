/*
 * API response whose payload holds a PaymentcardActionDTO result.
 */
namespace EvroRa.Models.Responses
{
    using EvroRa.DTO;
    using EvroRa.Services;

    public class PaymentCardActionResponse : ApiResponse {
        public PaymentcardActionDTO payload { get; set; }
    }
}
