/*
 * Displays commuter benefits in a web view, starting a busy indicator on appearing and on each
 * navigation request unless the accessibility feature is on, and stopping it when a navigation
 * finishes. The back action walks the web view's own history first and leaves the page only when
 * there is nothing left to go back to.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class CommuterBenefitsPage : BaseContentPage
    {
        bool secondLoad = false;
        ViewModel.CommuterBenefitsViewModel viewModel;

        public CommuterBenefitsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.AnalyticsHelper.Track(Analytics.PageName.CommuterBenefits);

            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            viewModel = BindingContext as ViewModel.CommuterBenefitsViewModel;

            // This handler is attached each time the binding context changes, and it is what stops
            // the indicator once a load completes.
            webview.Navigated += WebView_Navigated;
        }

        private void NavigationBack(object sender, System.EventArgs e)
        {
            if (webview.CanGoBack)
            {
                webview.GoBack();
            }
            else
            {
                this.Navigation.PopAsync();
            }
        }

        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }

        private void Webview_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }
    }
}
