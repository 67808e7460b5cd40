/*
 * Holds one cardholder's identity, relationship and status.
 */
using Newtonsoft.Json;

namespace EvroRa.DTO
{
    public class CardholderDTO : BaseDto
    {
        public string DependentId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Relationship { get; set; }

        /// <summary>
        /// Hides BaseDto.Status. This one has no JsonIgnore, so it takes part in JSON.
        /// </summary>
        public string Status { get; set; }

    }
}
