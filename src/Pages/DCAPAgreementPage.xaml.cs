/*
 * Displays a provider's address and email for a DCAP agreement. The constructor builds the XAML
 * layout, sets the title and hides the back button; OnBindingContextChanged copies the provider
 * fields from the bound view model into named text elements, and OnAppearing records an analytics
 * event.
 */
using System;
using EvroRa.Analytics;
using EvroRa.Controls;
using EvroRa.ViewModel.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Strings = EvroRa.Resources.Strings;
using Colors = EvroRa.Resources.Colors;
using FontSizes = EvroRa.Resources.FontSizes;
using AutomationID = EvroRa.Resources.AutomationID;

namespace EvroRa.Pages
{
    /// <summary>
    /// Page containing DCAP Agreement details
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class DcapAgreementPage : BaseContentPage
    {
        /// <summary>
        /// Holds the binding context as the view model, or null when the context is of another
        /// type.
        /// </summary>
        private DcapAgreementViewModel _viewModel;

        /// <summary>
        /// Create a DCAP Agreement Page
        /// </summary>
        public DcapAgreementPage()
        {
            InitializeComponent();
            Title = Strings.TitleDCAPAgreement;
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// OnBindingContextChanged method
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as cast yields null instead of throwing for another context type, so the guard
            // below skips filling the fields.
            _viewModel = (BindingContext as DcapAgreementViewModel);

            if (_viewModel == null) return;

            // Text is copied once per context change, so later changes to providerDetails do not
            // show.
            ProviderAddress1.Text = _viewModel.providerDetails.Address1;
            ProviderAddress2.Text = _viewModel.providerDetails.Address2;
            ProviderCity.Text = _viewModel.providerDetails.City;
            ProviderState.Text = _viewModel.providerDetails.State;
            ProviderZipcode.Text = _viewModel.providerDetails.Zipcode;
            ProviderEmailAddress.Text = _viewModel.providerDetails.Email;
        }
        /// <summary>
        /// Action to perform when page is about to appear
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Recorded on every appearance, including returns to the page.
            AnalyticsHelper.Track(PageName.EditPersonalInformation);
        }

        
    }
}
