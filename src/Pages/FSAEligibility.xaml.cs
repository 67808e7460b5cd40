/*
 * Shows an FSA eligibility result page that keeps the navigation bar but hides its back button.
 * When the binding context becomes an FSAEligibilityViewModel, it fills two labels from that
 * model's fsaItem. The hardware back button is consumed here, and runs only the view model's
 * scanner-closing command.
 */
using System;
using EvroRa.ViewModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class FSAEligibility : BaseContentPage
    {
        FSAEligibilityViewModel viewModel;

        public FSAEligibility()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);

            // Backbutton escape
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override bool OnBackButtonPressed()
        {
            // close scanner if back scan screen
            if (viewModel.CloseScannerCommand.CanRun)
                viewModel.CloseScannerCommand.Execute(null);

            // Returning true marks the press as handled, so this page is never popped by the
            // hardware back button.
            return true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The "as" cast gives null for any other context type, and the labels then keep their
            // previous text.
            viewModel = BindingContext as FSAEligibilityViewModel;

            if (viewModel == null)
                return;

            upcTitle.Text = viewModel.fsaItem.upcCode.ToString().ToUpperInvariant();
            productTitle.Text = viewModel.fsaItem.product;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
