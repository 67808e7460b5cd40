using System;
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaqPage : BaseWebContentPage
    {
        public FaqPage()
        {
            InitializeComponent();

            AutomationProperties.SetIsInAccessibleTree(this,true);
            AutomationProperties.SetName(this,Title);
            SetWebView(webView);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.FrequentlyAskedQuestions);
        }

        protected override void NavBackButtonClicked(object sender, EventArgs e)
        {
            if (webView != null && webView.IsVisible)
            {
                if (BindingContext is FaqViewModel vm)
                {
                    vm.FaqViewUrl = string.Empty;
                }

                if (webView.CanGoBack)
                {
                    webView.GoBack();
                    return;
                }
            }

            Navigation.PopAsync();
        }

        void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            //Turn off activity indicator as accessibility feature will freeze it and it's not functional
            if(!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                activityIndicator.IsRunning = true;
            }

            //Check to see if the url contains a PDF, we can't open this inside a web view so need
            //to take the user to native app to view them
            if (e.Url.Contains(".pdf"))
            {
                var uri = new Uri(e.Url);
                Device.OpenUri(uri);
                e.Cancel = true;
                activityIndicator.IsRunning = false;
            }
        }

        void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }
    }
}
