namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for one page of the receipt folder; the first page is 0.
    /// </summary>
    public class ReceiptListCommand : BaseCommand
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
