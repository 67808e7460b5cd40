/*
 * Page code that sends the hardware back button to its view model's return-to-login step rather
 * than default navigation.
 */
using EvroRa.ViewModel.Accounts;
using Xamarin.Forms;

namespace EvroRa.Pages.Accounts
{
    public partial class CardValidationPage : BaseContentPage
    {
        public CardValidationPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as CardValidationViewModel;

            if (vm != null)
            {
                vm.BackToLogin();
            }

            // True cancels the default back navigation, even when no view model is bound.
            return true;
        }
    }
}
