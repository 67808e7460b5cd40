using EvroRa.Analytics;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    /// <summary>
    /// Transactions of the member's accounts, found by a search phrase and the filter page, 25 at
    /// a time.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionSearchPage : BaseContentPage
    {
        public TransactionSearchPage()
        {
            InitializeComponent();
            Title = Strings.SearchTitle;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            listView.ItemTapped += (sender, e) =>
            {
                // A transaction opens nothing, so a tapped row is only de-selected again.
                if (e.Item == null) return;
                ((ListView)sender).SelectedItem = null;
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.TransactionSearch);
        }
    }
}
