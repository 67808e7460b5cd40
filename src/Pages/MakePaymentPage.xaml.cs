/*
 * Configures the make-a-payment page's title and navigation bar once at construction, then logs a
 * view and adjusts the layout for tablets and edged displays each time it appears.
 */
namespace EvroRa.Pages
{
    using EvroRa.Analytics;
    using EvroRa.Resources;
    using Xamarin.Forms;

    /// <summary>
    /// MakePayment page description
    /// </summary>
    public partial class MakePaymentPage
    {
        /// <summary>
        /// Make Payment page constructor
        /// </summary>
        public MakePaymentPage()
        {
            this.InitializeComponent();            
            this.Title = Strings.MakeAPaymentMinus;
            NavigationPage.SetHasNavigationBar(this, true);
            // An empty title leaves the back button on the next pushed page without text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so returning to this page logs another view.
            AnalyticsHelper.Track(PageName.MakePayment);
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
            {
                StartToUseTheApp1.WidthRequest = 900;
            }
            if (this.IsEdgedDisplay)
            {                
                // A negative top margin shifts the content up 50 units.
                this.contentLayout.Margin = new Thickness(0, -50, 0, 0);
                this.contentLayout.VerticalOptions = LayoutOptions.Center;
                this.contentLayout.Spacing = 25;
            }
        }
    }
}
