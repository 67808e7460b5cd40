/*
 * Shows the communications content in a web view, with a busy indicator that runs while a page
 * loads and stops once navigation completes. The indicator is only started when the accessibility
 * feature is off, but it is stopped regardless, so it never stays spinning after a load.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class CommunicationPage : BaseContentPage
    {
        public CommunicationPage()
        {
            InitializeComponent();

            // An empty back title means a page pushed on top of this one shows no text beside its
            // back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            Title = EvroRa.Resources.Strings.Communications;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.AnalyticsHelper.Track(Analytics.PageName.Communications);

            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void CommunicationsWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }

        void CommunicationsWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }
    }
}
