/*
 * Grid-based view whose markup is compiled with the assembly; constructing it only loads that
 * markup.
 */
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptDetailsView : Grid
    {
        public ReceiptDetailsView()
        {
            InitializeComponent();
        }
    }
}
