/*
 * Base for the DTOs here that carry error and status text. JsonIgnore keeps Json.NET from reading
 * or writing these four properties.
 */
using Newtonsoft.Json;

namespace EvroRa.DTO
{
    public class BaseDto
    {
        [JsonIgnore]
        public string ErrorLegalText { get; set; }

        [JsonIgnore]
        public string ErrorStatus { get; set; }

        [JsonIgnore]
        public string ErrorMessage { get; set; }

        [JsonIgnore]
        public string Status { get; set; }
    }
}
