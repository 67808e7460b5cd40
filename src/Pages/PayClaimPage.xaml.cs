/*
 * Sets up the claim-payment page's navigation bar and title, adds bottom space under the submit
 * button on Android whenever the page resizes, and logs each appearance to analytics.
 */
using System;
using EvroRa.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayClaimPage : BaseContentPage
    {
        public PayClaimPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            Title = EvroRa.Resources.Strings.PayClaimHeader;
            SizeChanged += PayClaimPage_SizeChanged;
        }

        private void PayClaimPage_SizeChanged(object sender, EventArgs e) {
            // A case-insensitive substring check, so any platform string containing Android
            // matches; on other platforms the margin is left unchanged.
            if(Device.RuntimePlatform.ToLower().Contains("Android".ToLower()) == true) {
                SubmitButton.Margin = new Thickness(0,0,0,60);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.PayClaim);
        }
    }
}
