/*
 * Code-behind for a view that holds a web view and an activity indicator; the indicator stops once
 * the web view finishes navigating.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    public partial class CoverageView : ContentView
    {
        public CoverageView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The handler is attached when the binding context changes, not in the constructor, so
            // navigations that finish before a context is set do not stop the indicator.
            this.webview.Navigated += WebView_Navigated;
        }

        //turn off loader onloaded
        private void WebView_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            this.activityIndicator.IsRunning = false;
        }

        //run the loader while page is loading
        private void Webview_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            this.activityIndicator.IsRunning = true;
        }
    }
}
