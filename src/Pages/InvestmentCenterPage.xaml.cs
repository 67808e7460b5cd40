/*
 * Records an analytics event each time this web-content page appears, after the base class
 * finishes its own appearing work.
 */
using EvroRa.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvestmentCenterPage : BaseWebContentPage
    {
        public InvestmentCenterPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.InvestmentCenter);
        }
    }
}
