/*
 * Code-behind for a page whose controls are declared in XAML compiled at build time.
 */
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptDetailsPage : BaseContentPage
    {
        public ReceiptDetailsPage()
        {
            // Builds the XAML-declared controls; without this call they are never created.
            InitializeComponent();
        }
    }
}
