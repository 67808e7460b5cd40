namespace EvroRa.Commands
{
    /// <summary>
    /// Looks up FSA eligibility by item code or by product name.
    /// </summary>
    public class CheckFSAItemEligibilityCommand : BaseCommand
    {
        public string ItemCode { get; set; }
        public string ProductName { get; set; }
    }
}
