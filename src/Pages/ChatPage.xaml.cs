/*
 * Hosts a chat web view under a navigation bar whose standard back button is hidden, so
 * NavigationBack goes through the web view's own history before leaving the page. The activity
 * indicator runs from page appearance or navigation start until a navigation completes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvroRa.Analytics;
using EvroRa.ViewModel;

namespace EvroRa.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ChatPage : BaseContentPage
	{
        ChatViewModel _viewModel;
        public ChatPage()
		{
			InitializeComponent();
			Title = "Chat Page";
			NavigationPage.SetHasNavigationBar(this, true);
#pragma warning disable CS0618 // Type or member is obsolete
			NavigationPage.SetHasBackButton(this, false);
#pragma warning restore CS0618 // Type or member is obsolete
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Null when the binding context is not a ChatViewModel.
            _viewModel = BindingContext as ChatViewModel;
            // This runs on each binding context change and attaches the handler each time.
            chatWebview.Navigated += WebView_Navigated;
        }
        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }

        void NavigationBack(object sender, EventArgs e)
        {
            // After two link clicks, two taps go back inside the web view and a third pops the
            // page.
            if (chatWebview.CanGoBack)
            {
                chatWebview.GoBack();
            }
            else
            {
                Navigation.PopAsync();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.InvestmentCenter);
            activityIndicator.IsRunning = true;
        }

        private void ChatWebview_Navigating(object sender, WebNavigatingEventArgs e)
        {
            activityIndicator.IsRunning = true;
        }

        private void ChatWebview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }
    }
}
