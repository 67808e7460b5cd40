/*
 * Shows the bank accounts page under a navigation bar with no back button, and drives its activity
 * indicator: the indicator starts when the page appears or a web view navigation begins, and stops
 * when that navigation completes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvroRa.ViewModel;
using EvroRa.Analytics;
using EvroRa.Resources;

namespace EvroRa.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankingPage : BaseContentPage
	{
        public BankingPage()
		{
			InitializeComponent();
			// An empty string leaves no back-button text on pages pushed on top of this one.
			NavigationPage.SetBackButtonTitle(this, string.Empty);
			NavigationPage.SetHasNavigationBar(this, true);
#pragma warning disable CS0618 // Type or member is obsolete
			NavigationPage.SetHasBackButton(this, false);
#pragma warning restore CS0618 // Type or member is obsolete

			Title = Strings.BankAccounts;
        }

		protected override void OnBindingContextChanged()
		{
            base.OnBindingContextChanged();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
            AnalyticsHelper.Track(PageName.BankAccounts);
            // Started here so the indicator is already running before the first load reports
            // Navigated.
            activityIndicator.IsRunning = true;
        }

		protected override void OnDisappearing()
        {
			base.OnDisappearing();
		}

        private void bankingWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
        }

        private void bankingWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            activityIndicator.IsRunning = true;
        }
    }
}
