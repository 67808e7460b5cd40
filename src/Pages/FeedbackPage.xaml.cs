/*
 * Configures the feedback page's navigation bar, title and back-button label, pads its bottom on
 * Android, and logs an analytics event whenever it appears.
 */
using EvroRa.Analytics;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class FeedbackPage : BaseContentPage
	{
		public FeedbackPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);
			Title = Strings.FeedbackNavigationTitle;
			NavigationPage.SetBackButtonTitle(this, string.Empty);

            if (Device.RuntimePlatform == Device.Android)
            {
                Padding = new Thickness(0, 0, 0, 20);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Fires on every appearance, including returns from pushed pages, not just first load.
            AnalyticsHelper.Track(PageName.Feedback);
        }
    }
}
