using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// One page of claims with result status fields. Until set, the paging starts at page 1 of 1,
    /// with 25 items per page.
    /// </summary>
    public class ClaimsListDTO : BaseDto
    {
        public List<Claim> ClaimsList { get; set; }

        /// <summary>
        /// Has no default, so it reads 0 even though TotalPages defaults to 1.
        /// </summary>
        public long TotalCount { get; set; }

        public long TotalPages { get; set; } = 1;

        public long Page { get; set; } = 1;

        public long PageSize { get; set; } = 25; // Default to 25

        public string WebSuccessFail { get; set; }

        public string ResultStatus { get; set; }

        public string ResultErrorMessage { get; set; }

        public bool IsSuccessful { get; set; }
    }
}
