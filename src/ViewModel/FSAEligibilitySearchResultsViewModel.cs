using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Models;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// The eligible products that match a partial code or a product name (the catalogue lists only
    /// eligible ones); a tap shows the product's verdict.
    /// </summary>
    public class FSAEligibilitySearchResultsViewModel : AppViewModel
    {
        private string _navigationBarTitle;
        private ObservableCollection<FSAItem> _searchResults;
        private FSAItem _selectedItem;

        protected override PageName PageName => PageName.FSAScanner;

        public string NavigationBarTitle
        {
            get => _navigationBarTitle;
            set => SetProperty(ref _navigationBarTitle, value);
        }

        public ObservableCollection<FSAItem> SearchResults
        {
            get => _searchResults;
            set
            {
                SetProperty(ref _searchResults, value);
                RaisePropertyChanged(nameof(IsEmptyResults));
                RaisePropertyChanged(nameof(IsNotEmptyResults));
            }
        }

        public bool IsEmptyResults => SearchResults == null || SearchResults.Count == 0;

        public bool IsNotEmptyResults => !IsEmptyResults;

        /// <summary>
        /// The tapped product; the page shows its verdict through navigateToVerdictAsync.
        /// </summary>
        public FSAItem SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        /// <summary>
        /// Back to the scanner.
        /// </summary>
        public RelayCommand CloseScannerCommand { get; private set; }

        public FSAEligibilitySearchResultsViewModel(List<FSAItem> searchResults, string navigationBarTitle)
        {
            NavigationBarTitle = navigationBarTitle;
            SearchResults = new ObservableCollection<FSAItem>(searchResults ?? new List<FSAItem>());

            CloseScannerCommand = new RelayCommand(async () => await CloseScanner());
        }

        /// <summary>
        /// Shows the product's verdict; the selection is cleared afterwards, so the same product
        /// can be tapped again on the way back.
        /// </summary>
        public async Task navigateToVerdictAsync(FSAItem item)
        {
            await Navigation.PushAsync<FSAEligibilityViewModel>(new { fsaItem = item, navigationBarTitle = NavigationBarTitle, isEligible = true });
            SelectedItem = null;
        }

        private async Task CloseScanner()
        {
            CloseScannerCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Close, PageName);
            await Navigation.PopAsync();
            CloseScannerCommand.CanRun = true;
        }
    }
}
