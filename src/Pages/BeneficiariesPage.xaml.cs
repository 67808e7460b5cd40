/*
 * Drives a loading spinner around a web view: the spinner starts when the page appears or a
 * navigation begins, unless the accessibility flag is set, and stops when navigation finishes;
 * links to PDFs go to the device instead of the web view.
 */
using EvroRa.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeneficiariesPage : BaseContentPage
    {
        public BeneficiariesPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.Beneficiaries);
            // The spinner is left off whenever the accessibility feature is enabled.
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }

            // The match is a substring test, so ".pdf" anywhere in the URL, including its query,
            // counts.
            if (e.Url.Contains(".pdf"))
            {
                var uri = new System.Uri(e.Url);
                Device.OpenUri(uri);
                e.Cancel = true;
                // The navigation is cancelled here, so the spinner started above is stopped at
                // this point.
                activityIndicator.IsRunning = false;
            }
        }
    }
}
