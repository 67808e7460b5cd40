/*
 * Sets up the provider confirmation page's navigation and title, recolours the state picker text
 * whenever the bound view model's selected state changes, and records an analytics event each time
 * the page appears.
 */
using Xamarin.Forms;
using EvroRa.ViewModel;
using EvroRa.Resources;
using EvroRa.Analytics;

namespace EvroRa.Pages
{
    public partial class UpdateProviderPage : BaseContentPage
    {
        public UpdateProviderPage()
        {
            InitializeComponent();
            
            NavigationPage.GetHasNavigationBar(this);
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            Title = "Confirm Provider";
        }

        // Grey out the state dropdown text while the first entry is selected
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // If the binding context is null or not an UpdateProviderViewModel, no handler is
            // attached and the picker colour stays as the XAML defines it.
            var vm = BindingContext as UpdateProviderViewModel;

            if (vm != null)
            {
                vm.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(vm.SelectedState))
                    {
                        selectState.TextColor = vm.SelectedState == 0 ? Colors.SynevanFontColorSecondaryGrey : Colors.SynevanFontColorGrey;
                    }
                };
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs in OnAppearing, so an event is recorded each time the page becomes
            // visible, not just on first load.
            AnalyticsHelper.Track(PageName.UpdateProvider);
        }
    }
}
