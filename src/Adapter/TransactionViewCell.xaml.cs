using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Adapter
{
    /// <summary>
    /// Row of a transaction list, bound to a Models.Transaction.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionViewCell : ViewCell
    {
        public TransactionViewCell()
        {
            InitializeComponent();
        }
    }
}
