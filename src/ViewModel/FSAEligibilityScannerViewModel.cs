using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// The FSA eligibility scanner: a UPC code, typed or scanned, or a product name is looked up
    /// in the FSA catalogue. An eligible code shows its verdict; a partial code or a name lists the
    /// eligible products that match; a code that matches nothing is not eligible.
    /// </summary>
    public class FSAEligibilityScannerViewModel : AppViewModel
    {
        private readonly IAccountService _accountService;

        private string _navigationBarTitle;
        private string _scanValue;

        protected override PageName PageName => PageName.FSAScanner;

        public string NavigationBarTitle
        {
            get => _navigationBarTitle;
            set => SetProperty(ref _navigationBarTitle, value);
        }

        /// <summary>
        /// The code or product name in the entry, or the scanner's result.
        /// </summary>
        public string ScanValue
        {
            get => _scanValue;
            set => SetProperty(ref _scanValue, value);
        }

        /// <summary>
        /// The camera scan is offered only with access to the camera.
        /// </summary>
        public bool EnableScanButton { get; }

        public RelayCommand SubmitCommand { get; private set; }

        /// <param name="navigationBarTitle">The title of the scanner's pages.</param>
        /// <param name="hasCameraAccess">Settings asks for the camera first; the dashboard does not.</param>
        public FSAEligibilityScannerViewModel(IAccountService accountService, string navigationBarTitle, bool hasCameraAccess = true)
        {
            _accountService = accountService;
            NavigationBarTitle = navigationBarTitle;
            EnableScanButton = hasCameraAccess;

            SubmitCommand = new RelayCommand(async () => await Submit());
        }

        private async Task Submit()
        {
            var value = ScanValue?.Trim();

            // The page asks for a value when the entry is empty.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            SubmitCommand.CanRun = false;
            ShowMainLoader = true;

            List<FSAItem> items;
            if (value.All(char.IsDigit))
            {
                // Only an eligible product comes back filled in from the exact match.
                var item = await _accountService.CheckFSAItemEligibilityForExactMatch(value);
                if (item.IsItemEligible())
                {
                    ShowMainLoader = false;
                    await NavigateToVerdict(item, true);
                    SubmitCommand.CanRun = true;
                    return;
                }

                items = await _accountService.CheckFSAItemEligibilityByItemCode(value);
                if (items != null && items.Count == 0)
                {
                    // A code that matches no eligible product is not eligible.
                    ShowMainLoader = false;
                    await NavigateToVerdict(new FSAItem { upcCode = value }, false);
                    SubmitCommand.CanRun = true;
                    return;
                }
            }
            else
            {
                items = await _accountService.CheckFSAItemEligibilityByProductName(value);
            }

            ShowMainLoader = false;

            // Null means the lookup failed; an empty list is shown as "No results found."
            if (items == null)
            {
                await DisplayAlert(Strings.Error, Strings.FailedWebServicePopupText, Strings.Ok);
            }
            else
            {
                await Navigation.PushAsync<FSAEligibilitySearchResultsViewModel>(new { searchResults = items, navigationBarTitle = NavigationBarTitle });
            }

            SubmitCommand.CanRun = true;
        }

        private Task NavigateToVerdict(FSAItem item, bool isEligible)
        {
            return Navigation.PushAsync<FSAEligibilityViewModel>(new { fsaItem = item, navigationBarTitle = NavigationBarTitle, isEligible });
        }
    }
}
