/*
 * Code-behind for choosing a reimbursement method: it hides the navigation chrome, gives the page
 * a localized accessible name and, on each appearance, enlarges the padding when the display is
 * edged.
 */
using EvroRa.Models;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectReimbursementMethodPage : BaseContentPage
    {
        public SelectReimbursementMethodPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Strings.SelectReimbursementMethod);
        }

        protected override void OnAppearing()
        {
            // The base call comes first, so the base page's appearing behaviour runs before the
            // padding is adjusted.
            base.OnAppearing();

            if(IsEdgedDisplay)
            {
                // This sets 31 on the left and right, 51 on top and 11 at the bottom.
                Grid.Padding = new Thickness(31, 51, 31, 11);
            }
        }
    }
}
