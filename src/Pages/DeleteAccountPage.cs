/*
 * Hosts the account deletion flow in a web page, handing the embedded web view to the base page
 * and exposing the page to accessibility services under its title.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using EvroRa.Controls;
using EvroRa.ViewModel;
using EvroRa.Analytics;

using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class DeleteAccountPage : BaseWebContentPage
    {
        public DeleteAccountPage() : base()
        {
            InitializeComponent();

            SetWebView(webView.GetWebView());

            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Title);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.DeleteAccount);
        }
    }
}
