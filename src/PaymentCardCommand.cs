/*
 * Names a cardholder; CardHolderId is written under the JSON key cardholderId.
 */
using Newtonsoft.Json;

namespace EvroRa
{
    public class PaymentCardCommand : BaseCommand
    {
        [JsonProperty("cardholderId")]
        public string CardHolderId { get; set; }
    }
}
