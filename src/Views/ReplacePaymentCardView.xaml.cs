/*
 * Code-behind for a reusable Xamarin.Forms view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplacePaymentCardView : ContentView
    {
        public ReplacePaymentCardView()
        {
            // Builds the XAML layout; named child elements are usable only after this call.
            InitializeComponent();
        }
    }
}
