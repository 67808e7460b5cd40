/*
 * Reports whether a card action succeeded, along with a message.
 */
using EvroRa.Services;

namespace EvroRa.DTO
{
    public class PaymentcardActionDTO : BaseDto
    {
        public bool ActionResult { get; set; }
        public string ActionMessage { get; set; }
    }
}
