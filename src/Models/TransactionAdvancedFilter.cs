/*
 * Transaction-list filter choices (sort, dates, status, type, search) all stored as strings,
 * unlike the DateTime bounds in TransactionFilter.
 */
namespace EvroRa.Models
{
    public class TransactionAdvancedFilter
    {
        public string SortOrder { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string TransactionStatus { get; set; }
        public string TransactionType { get; set; }
        public string SearchPhrase { get; set; }
    }
}
