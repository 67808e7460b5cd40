using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvroRa.DTO
{
    /// <summary>
    /// Login response mapped from camelCase JSON. It carries the status, the session id, the
    /// employee and employer profiles, the card settings and the token values.
    /// </summary>
    public class HSIDLoginDTO
    {
        [JsonProperty(PropertyName = "status")]
        public StatusDTO Status { get; set; }

        [JsonProperty(PropertyName = "loginStatus")]
        public string LoginStatus { get; set; }

        /// <summary>
        /// Typed as object, so any JSON shape fits. Json.NET gives JToken values for objects and
        /// arrays.
        /// </summary>
        [JsonProperty(PropertyName = "failMessage")]
        public object FailMessage { get; set; }

        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; }

        /// <summary>
        /// Reuses EmployerDTO, the same type as each entry in Employers.
        /// </summary>
        [JsonProperty(PropertyName = "employee")]
        public EmployerDTO Employee { get; set; }

        [JsonProperty(PropertyName = "employers")]
        public List<EmployerDTO> Employers { get; set; }

        [JsonProperty(PropertyName = "touchIdToken")]
        public string TouchIdToken { get; set; }

        [JsonProperty(PropertyName = "deleteTouchIdToken")]
        public object DeleteTouchIdToken { get; set; }

        [JsonProperty(PropertyName = "cardInfo")]
        public CardInfoDTO CardInfo { get; set; }

        /// <summary>
        /// Kept as strings rather than bools, so callers compare text.
        /// </summary>
        [JsonProperty(PropertyName = "isHsidLogin")]
        public string IsHsidLogin { get; set; }

        [JsonProperty(PropertyName = "isSynevanBankEligible")]
        public string IsSynevanBankEligible { get; set; }
    }
}
