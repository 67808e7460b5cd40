/*
 * Hosts the HSA contribution web view with a navigation bar but no back button, logs a page view
 * on each appearance, and shows a busy spinner from appearing or navigation start until navigation
 * ends.
 */
using EvroRa.Analytics;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HSAContributionPage : BaseContentPage
    {
        public HSAContributionPage()
        {
            InitializeComponent();
            // An empty back-button title means pages pushed on top of this one show no text beside
            // their back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            Title = Strings.HSAContribution;
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.HSAContributions);
            // The spinner starts only while the accessibility feature is off.
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        void ContributionWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }

        void ContributionWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Stopped on every completed navigation, whatever the accessibility setting.
            activityIndicator.IsRunning = false;
        }
    }
}
