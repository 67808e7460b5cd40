/*
 * Code-behind for a page that hides the back button, keeps the view model taken from its binding
 * context, and routes user actions to it: a hardware back press runs the close-scanner command,
 * and a list selection starts navigation to a verdict.
 */
using EvroRa.Analytics;
using EvroRa.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FSAEligibilitySearchResults : BaseContentPage
    {
        /// <summary>
        /// Set only when the binding context changes, and null if the context is another type,
        /// which the handlers below do not check.
        /// </summary>
        private FSAEligibilitySearchResultsViewModel viewModel;

        public FSAEligibilitySearchResults()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetBackButtonTitle(this, String.Empty);
        }

        protected override bool OnBackButtonPressed()
        {
            if (viewModel.CloseScannerCommand.CanRun)
            {
                viewModel.CloseScannerCommand.Execute(null);
            }

            // Returning true marks the press as handled, so the page is never popped, even when
            // the command cannot run.
            return true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            viewModel = BindingContext as FSAEligibilitySearchResultsViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.Track(PageName.FSAScanner);
        }

        void lvDataBinding_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (viewModel.SelectedItem != null)
            {
                viewModel.navigateToVerdictAsync(viewModel.SelectedItem);
            }
        }
    }
}
