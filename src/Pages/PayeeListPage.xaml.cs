/*
 * Xamarin.Forms payee selection page that keeps a typed reference to its binding context and logs
 * an analytics page view whenever it appears.
 */
using Xamarin.Forms;
using EvroRa.ViewModel;
using EvroRa.Analytics;

namespace EvroRa.Pages
{
    public partial class PayeeListPage : BaseContentPage
    {
        PayeeListViewModel viewModel = null;

        public PayeeListPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);

            if (Device.RuntimePlatform == Device.Android)
            {
                // Only Android gets the 20-unit bottom padding.
                Padding = new Thickness(0,0,0,20);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The as-cast leaves viewModel null when the context is another type.
            viewModel = BindingContext as PayeeListViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including returns from pages pushed on top.
            AnalyticsHelper.Track(PageName.SelectPayee);
        }
    }
}
