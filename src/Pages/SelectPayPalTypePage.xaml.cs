/*
 * Code-behind for the PayPal option page, set up the same way as the other selection pages, with
 * its accessible name taken from the PayPal option string.
 */
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPayPalTypePage : BaseContentPage
    {
        public SelectPayPalTypePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // Keeping the page itself in the accessibility tree lets screen readers announce the
            // name set just below.
            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Strings.PayPalSelectOption);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(IsEdgedDisplay)
            {
                Grid.Padding = new Thickness(31, 51, 31, 11);
            }
        }
    }
}
