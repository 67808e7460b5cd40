using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentCardPage : BaseContentPage
    {
        public PaymentCardPage()
        {
            // The hosted PaymentCardView binds to this page's PaymentCardViewModel.
            InitializeComponent();
            // Pages pushed from this one show an empty back-button title.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        /// <summary>
        /// The card list is loaded on every appearance, so a card activated, replaced or reported
        /// on a page above shows its new state on return.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            paymentCardView.SubscribeToReaderConnection();

            if (BindingContext is PaymentCardViewModel viewModel)
            {
                await viewModel.OnAppearing();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            paymentCardView.UnsubscribeToReaderConnection();
        }
    }
}
