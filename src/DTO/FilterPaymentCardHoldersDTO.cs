using System.Collections.ObjectModel;
using EvroRa.ViewModel;

namespace EvroRa.DTO
{
    /// <summary>
    /// Wraps an observable collection of Member view-model items.
    /// </summary>
    public class FilterPaymentCardHoldersDTO
    {
        public ObservableCollection<Member> Members { get; set; }
    }
}
