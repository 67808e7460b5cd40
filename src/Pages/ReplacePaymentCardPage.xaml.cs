/*
 * Code-behind of the replace-card page: it loads the XAML and leaves the back button untitled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplacePaymentCardPage : BaseContentPage
    {
        public ReplacePaymentCardPage()
        {
            // The hosted ReplacePaymentCardView binds to this page's ReplacePaymentCardViewModel.
            InitializeComponent();
            // An empty title shows only the back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
