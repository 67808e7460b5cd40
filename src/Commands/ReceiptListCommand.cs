namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for one page of the receipt folder; the first page is 0. The receipts are those whose
    /// label holds SearchCriteria, in the order of SortType (a SortReceiptBy value).
    /// </summary>
    public class ReceiptListCommand : BaseCommand
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public string SearchCriteria { get; set; }
        public int SortType { get; set; }
    }
}
