/*
 * Shows the terms of use in a web view, hands that view to the base page, and records each
 * appearance for analytics.
 */
using EvroRa.Analytics;

namespace EvroRa.Pages
{
    public partial class TermsOfUsePage : BaseWebContentPage
    {
        public TermsOfUsePage()
        {
            InitializeComponent();
            SetWebView(webView.GetWebView());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.TermsOfUse);
        }
    }
}
