using EvroRa.Analytics;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    /// <summary>
    /// Last page of the claim flow: the claim has been submitted. It leads to the dashboard, to
    /// the new claim's details, or into the DCAP eCertify flow.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentProcessSuccessfulPage : BasePaymentContentPage
    {
        public PaymentProcessSuccessfulPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            // The claim is already submitted, so there is no way back into the flow; Home leaves
            // the page.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override bool OnBackButtonPressed()
        {
            // The hardware back button goes home like the Home button; returning true keeps the
            // confirmation page from showing again.
            if (BindingContext is PaymentProcessSuccessfulViewModel viewModel && viewModel.HomeCommand.CanRun)
            {
                viewModel.HomeCommand.Execute(null);
            }

            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.Track(PageName.PaymentProcessSuccessful);
        }
    }
}
