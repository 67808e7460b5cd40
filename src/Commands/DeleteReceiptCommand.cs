namespace EvroRa.Commands
{
    /// <summary>
    /// Deletes one receipt from the receipt folder.
    /// </summary>
    public class DeleteReceiptCommand : BaseCommand
    {
        public string id { get; set; }
    }
}
