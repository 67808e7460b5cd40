/*
 * A receipt-list query holding search text, sort and filter choices as plain ints, and paging.
 */
namespace EvroRa
{
    public class ReceiptListRequest
    {
        public string SearchCriteria { get; set; }

        public int SortType { get; set; }

        public int FilterType { get; set; }

        public EvroRa.Models.Paging Page { get; set; }
    }
}
