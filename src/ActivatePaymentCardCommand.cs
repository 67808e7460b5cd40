/*
 * Names the cardholder; CardholderId is written under the JSON key cardholderId.
 */
using Newtonsoft.Json;

namespace EvroRa
{
    public class ActivatePaymentCardCommand : BaseCommand
    {
        [JsonProperty("cardholderId")]
        public string CardholderId { get; set; }
    }
}
