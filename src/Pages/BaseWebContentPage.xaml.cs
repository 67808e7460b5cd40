/*
 * A base page for screens that host a web view, whose back button walks back through the
 * registered web view's history before leaving the page.
 */
using System;
using EvroRa.Pages.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class BaseWebContentPage : BaseAccessibleContentPage
    {
        private WebView _currentWebView;

        public event EventHandler GoBackTapped;

        public BaseWebContentPage()
        {
            InitializeComponent();
        }

        public void SetWebView(WebView webView)
        {
            _currentWebView = webView;
        }

        protected virtual void NavBackButtonClicked(object sender, EventArgs e)
        {
            // With no web view registered through SetWebView, or no history left, the page is
            // popped from the navigation stack instead.
            if (!(_currentWebView is null) && _currentWebView.CanGoBack)
            {
                _currentWebView.GoBack();
            }
            else
            {
                Navigation.PopAsync();
            }
        }
    }
}
