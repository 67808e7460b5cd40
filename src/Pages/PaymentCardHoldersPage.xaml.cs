/*
 * Shows the payment cardholders page. The "add" toolbar button gets its command once a
 * PaymentCardHoldersViewModel is bound, and is removed if adding is disabled. Deleting from a
 * row's menu item is blocked with an alert when removal is disabled. OnAppearing and OnDelete use
 * the view model, so binding must happen first.
 */
using System;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class PaymentCardHoldersPage : BaseContentPage
    {
        /// <summary>
        /// Assigned in OnBindingContextChanged and stays null if the context is another type.
        /// </summary>
        PaymentCardHoldersViewModel _viewModel;
        ToolbarItem _goToAddCardHolderButton;

        public PaymentCardHoldersPage()
        {
            InitializeComponent();

            // Created without a command; OnBindingContextChanged attaches one once the view model
            // is known.
            _goToAddCardHolderButton = new ToolbarItem
            {
                Text = Strings.AddSmallCaps,
                Priority = 1
            };

            ToolbarItems.Add(_goToAddCardHolderButton);

            Title = Strings.PaymentCardholders;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        public void OnDelete(object sender, EventArgs e)
        {
            if(!_viewModel.removeUserEnabled)
            {
                DisplayAlert(Strings.Disabled, Strings.DisabledRemovingCardholders, Strings.Ok);

                return;
            }

            MenuItem menuItem = (MenuItem)sender;
            // The row's menu item carries the bound Member; the cast yields null if its context is
            // not a Member.
            var member = menuItem?.BindingContext as Member;
            _viewModel.RemoveCardholder(member, false);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _viewModel = BindingContext as PaymentCardHoldersViewModel;

            if (_viewModel == null)
                return;

            _goToAddCardHolderButton.Command = _viewModel.GoToAddDependentsPageCommand;

            if(!_viewModel.addUserEnabled)
            {
                // Clear drops every toolbar item, not just the add button.
                ToolbarItems.Clear();
            }
        }

		protected override async void OnAppearing()
		{
            base.OnAppearing();

            await _viewModel.OnAppearing();
		}
	}
}
