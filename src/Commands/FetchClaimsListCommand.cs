using EvroRa.Models;

namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for one page of the claims list, optionally filtered.
    /// </summary>
    public class FetchClaimsListCommand : BaseCommand
    {
        public string Filter { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public AdvancedFilter AdvancedFilter { get; set; }
    }
}
