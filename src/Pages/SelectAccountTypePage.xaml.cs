/*
 * Code-behind for the account-type selection page: the constructor hides the navigation bar and
 * sets a localized accessible name, and OnAppearing pads the layout on edged displays.
 */
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectAccountTypePage : BaseContentPage
    {
        public SelectAccountTypePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // An empty title means a page pushed on top of this one shows a back button with no
            // text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Strings.SelectAccountType);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This check runs on every appearance, so the padding is set again each time the page
            // comes back into view.
            if(IsEdgedDisplay)
            {
                Grid.Padding = new Thickness(31, 51, 31, 11);
            }
        }
    }
}
