/*
 * A grid built from compiled XAML whose selection element is shown or hidden by a constructor
 * flag.
 */
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptListView : Grid
    {
        public ReceiptListView(bool IsSelectable = false)
        {
            // This must run first, because selectedView is only assigned when the XAML loads.
            InitializeComponent();
            selectedView.IsVisible = IsSelectable;
        }
    }
}
