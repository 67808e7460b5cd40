using EvroRa.Analytics;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Strings = EvroRa.Resources.Strings;

namespace EvroRa.Pages
{
    /// <summary>
    /// Page showing user information with editing option.
    /// </summary>
    public partial class MyProfilePage : BaseContentPage
    {
        MyProfileViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:EvroRa.Pages.MyProfilePage"/> class.
        /// </summary>
        public MyProfilePage()
        {
            InitializeComponent();

            Title = Strings.ProfileSettings;
        }

        /// <summary>
        /// Called when the binding context changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            viewModel = BindingContext as MyProfileViewModel;

            // A null or non-profile binding context leaves viewModel null, and the ?? false then
            // adds no edit item.
            if (viewModel?.CanEdit ?? false)
            {
                // Secondary order puts the item in the overflow menu instead of the toolbar
                // itself.
                var editButton = new ToolbarItem()
                {
                    Text = Strings.Edit,
                    Order = ToolbarItemOrder.Secondary,
                    Priority = 1,
                    Command = viewModel.EditPersonalInformationCommand,
                };

                ToolbarItems.Add(editButton);
            }
        }

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Appearing fires whenever the page becomes visible, so returning to it is tracked
            // again.
            AnalyticsHelper.Track(PageName.MyProfile);
        }
    }
}
