/*
 * Ties a transaction list to a dashboard view model: tapping a row selects it and runs the claim
 * command with that row's claim id, and tapping the footer loads more transactions.
 */
using EvroRa.Adapter;
using EvroRa.Models;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionView : ContentView
    {
        public TransactionView()
        {
            InitializeComponent();

            listView.ItemTapped += (sender, e) =>
            {
                // Guard against a null item, which would otherwise fail at the claimId read below.
                if (e.Item == null)
                    return;

                var transaction = (Transaction)e.Item;
                ((ListView)sender).SelectedItem = transaction;

                // With any other binding context, a tap only selects the row.
                if (BindingContext is DashboardViewModel viewModel)
                {
                    viewModel.SelectedAccountClaimCommand.Execute(transaction.claimId);
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if(BindingContext is DashboardViewModel viewModel)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    // Clears IsLoaded before awaiting LoadMoreAsync; this handler never sets it
                    // back itself.
                    viewModel.IsLoaded = false;
                    await viewModel.TransactionsList.LoadMoreAsync();
                };

                // CanFetch is read only when the binding context changes, so the button doesn't
                // follow later changes on its own.
                loadButton.IsVisible = viewModel.CanFetch;
                loadButton.IsEnabled = viewModel.CanFetch;

                footer.GestureRecognizers.Add(tapGestureRecognizer);
            }
        }
    }
}
