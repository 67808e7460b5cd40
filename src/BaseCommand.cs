/*
 * Shared base carrying employeeId and sessionId; employeeId is written under the JSON key jobId.
 */
using Newtonsoft.Json;

namespace EvroRa
{
    public class BaseCommand
    {
        [JsonProperty("jobId")]
        public string employeeId { get; set; }
        
        public string sessionId { get; set; }
    }
}
