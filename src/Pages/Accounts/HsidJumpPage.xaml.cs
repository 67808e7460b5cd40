/*
 * Xamarin.Forms page that passes each appearance on to its view model, when one is bound.
 */
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Pages.Accounts
{
    public partial class HsidJumpPage : BaseContentPage
    {
        public HsidJumpPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This is skipped without error when BindingContext is null or of another type.
            if (BindingContext is HsidJumpPageViewModel viewModel) viewModel.OnAppearing();
        }
    }
}
