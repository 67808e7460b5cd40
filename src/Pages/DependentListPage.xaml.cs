/*
 * Code-behind that shows the navigation bar, pads the bottom on Android, keeps a typed view-model
 * reference and logs an analytics event each time the page appears.
 */
using EvroRa.ViewModel;
using EvroRa.Analytics;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class DependentListPage : BaseContentPage
    {
        private DependentListViewModel viewModel;

        public DependentListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            if (Device.RuntimePlatform == "Android")
            {
                Padding = new Thickness(0, 0, 0, 20);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as cast leaves viewModel null whenever the binding context is not a
            // DependentListViewModel.
            viewModel = BindingContext as DependentListViewModel;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the event is logged once per appearance.
            AnalyticsHelper.Track(PageName.SelectDependent);
            base.OnAppearing();
        }
    }
}
