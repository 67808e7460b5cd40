/*
 * Code-behind of the lost-card page: it loads the XAML and gives pages above it an untitled back
 * button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LostPaymentCardPage : BaseContentPage
    {
        public LostPaymentCardPage()
        {
            // The hosted ReplacePaymentCardView binds to this page's LostPaymentCardViewModel.
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
