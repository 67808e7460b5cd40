/*
 * Groups claim-list filter choices (sort, start and end date, claim status, provider and search
 * text), all kept as plain strings.
 */
namespace EvroRa.Models
{
    public class AdvancedFilter
    {
        public string SortOrder { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ClaimStatus { get; set; }
        public string ProviderName { get; set; }
        public string SearchPhrase { get; set; }
    }
}
