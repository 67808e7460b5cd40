/*
 * Code-behind for a claim details page. The constructor enables iOS safe-area insets and, outside
 * the designer, shows a navigation bar with an empty back-button title. Each appearance logs an
 * analytics event and widens the documents grid on tablets. When the binding context is a
 * ClaimDetailsViewModel that allows editing, an Options toolbar item runs its edit command.
 */
using EvroRa.Analytics;
using EvroRa.Controls;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlFilePath("Pages/Dashboard/ClaimDetailsPage.xaml")]
    public partial class ClaimDetailsPage : BaseContentPage
    {
        private ClaimDetailsViewModel viewModel;

        public ClaimDetailsPage()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The designer preview stops here, so the navigation settings apply only at run time.
            if (DesignMode.IsDesignModeEnabled) { return; }

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            AnalyticsHelper.Track(PageName.ClaimDetails);

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Only tablets get this fixed width; other idioms keep the layout's own sizing.
                documentsGrid.WidthRequest = 300;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context of any other type, or null, leaves viewModel null and adds no toolbar
            // item.
            viewModel = this.BindingContext as ClaimDetailsViewModel;
            if (viewModel == null) { return; }

            if (viewModel.ClaimCanEdit)
            {
                var toolbarItem = new ToolbarItem(Strings.Options, null, () => { viewModel.EditClaimCommand.Execute(null); }, ToolbarItemOrder.Primary, 2);
                this.ToolbarItems.Add(toolbarItem);
            }
        }
    }
}
