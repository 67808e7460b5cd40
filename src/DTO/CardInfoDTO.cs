/*
 * Maps card verification limits and messages from camelCase JSON names through JsonProperty.
 */
using Newtonsoft.Json;

namespace EvroRa.DTO
{
    public class CardInfoDTO
    {
        [JsonProperty(PropertyName = "maxCardRetries")]
        public long MaxCardRetries { get; set; }

        [JsonProperty(PropertyName = "cardVerificationMessage")]
        public string CardVerificationMessage { get; set; }
    }
}
