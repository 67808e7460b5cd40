/*
 * Code-behind for a page that hides its navigation bar and takes its accessible name from
 * localized strings, then adds extra padding on edged displays.
 */
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentAccountsPage : BaseContentPage
    {
        public PaymentAccountsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Strings.PaymentAccountsPageTitle);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(IsEdgedDisplay)
            {
                // Thickness order is left, top, right, bottom, so this gives 31 on each side, 51
                // on top and 11 below; when the flag is false, the padding stays as it was.
                Grid.Padding = new Thickness(31, 51, 31, 11);
            }
        }
    }
}
