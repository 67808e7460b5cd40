/*
 * Flags for whether a card exists and which card actions are available, plus a WebSuccessFail
 * string kept as received.
 */
using EvroRa.Services;

namespace EvroRa.DTO
{
    public class PaymentcardSettingsDTO : BaseDto
    {
        public string WebSuccessFail { get; set; }
        public bool HasCard { get; set; }
        public bool CanOrderReplacement { get; set; }
        public bool CanReportMissing { get; set; }
        public bool AddUserEnabled { get; set; }
        public bool RemoveUserEnabled { get; set; }
    }
}
