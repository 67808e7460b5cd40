using EvroRa.Analytics;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    /// <summary>
    /// Pays a claim from the claim's eligible accounts: an amount for each account, their total,
    /// and Submit.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayAccountsClaimPage : BaseContentPage
    {
        public PayAccountsClaimPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            Title = Strings.PayClaimHeader;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.PayAccountsClaim);
        }
    }
}
