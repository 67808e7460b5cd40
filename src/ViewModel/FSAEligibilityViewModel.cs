using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Models;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// The verdict on one product looked up in the FSA catalogue.
    /// </summary>
    public class FSAEligibilityViewModel : AppViewModel
    {
        private string _navigationBarTitle;

        protected override PageName PageName => PageName.FSAScanner;

        public string NavigationBarTitle
        {
            get => _navigationBarTitle;
            set => SetProperty(ref _navigationBarTitle, value);
        }

        /// <summary>
        /// The product; one found ineligible carries only the code that was looked up.
        /// </summary>
        public FSAItem fsaItem { get; }

        public bool IsEligible { get; }

        public bool IsIneligible => !IsEligible;

        /// <summary>
        /// Back to the scanner or the search results.
        /// </summary>
        public RelayCommand CloseScannerCommand { get; private set; }

        /// <param name="isEligible">The catalogue returned the product as eligible.</param>
        public FSAEligibilityViewModel(FSAItem fsaItem, string navigationBarTitle, bool isEligible)
        {
            this.fsaItem = fsaItem ?? new FSAItem();
            NavigationBarTitle = navigationBarTitle;
            IsEligible = isEligible;

            CloseScannerCommand = new RelayCommand(async () => await CloseScanner());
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
