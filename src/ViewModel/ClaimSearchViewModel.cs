/*
 * Drives the paged claim search. GetFilteredList asks the claim service for the next 25 claims
 * using the current sort, status, date and phrase filters. It shows the latest page in ClaimsList
 * and appends it to FullClaimsList until the total count is reached. Init, NewSearch and the
 * "UpdateFilters" message restart at page 1, while LoadMore continues from the current page.
 * Selecting a claim fetches its details, merges documents saved in the secure Akavache cache,
 * stores the result on the claim service and opens the details page.
 */
using Akavache;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace EvroRa.ViewModel
{
    public class ClaimSearchViewModel : BaseSearchViewModel
    {
        #region - Fields -
        /// <summary>
        /// Holds only the most recently fetched page.
        /// </summary>
        private InfiniteScrollCollection<Claim> _claimsList;
        /// <summary>
        /// Accumulates every page fetched since the last reset. Its count, compared against
        /// TotalNumberOfItems, decides CanFetch.
        /// </summary>
        private InfiniteScrollCollection<Claim> _fullClaimsList;
        private Claim _selectedClaimInformation;
        private AccountsDetailsDTO _selectedAccountClaimInformation;
        private string _show;
        private bool _isClaimListEnabled;
        private readonly IAccountService accountService;
        private readonly IClaimService claimService;
        #endregion

        #region - Properties -
        public InfiniteScrollCollection<Claim> ClaimsList
        {
            get
            {
                return _claimsList;
            }
            set
            {
                SetProperty(ref _claimsList, value);
            }
        }

        public InfiniteScrollCollection<Claim> FullClaimsList
        {
            get
            {
                return _fullClaimsList;
            }
            set
            {
                SetProperty(ref _fullClaimsList, value);
            }
        }

        public Claim SelectedClaimInformation
        {
            get
            {
                return _selectedClaimInformation;
            }
            set
            {
                // A selection runs SelectedClaimCommand with the ChargeId and then resets the
                // property to null, so the same claim can be tapped again. The null assignment
                // re-enters this setter but fails the null check, so the command runs once. While
                // CanRun is false, a selection is only stored and not acted on.
                SetProperty(ref _selectedClaimInformation, value);

                if (_selectedClaimInformation != null && SelectedClaimCommand.CanRun)
                {
                    SelectedClaimCommand.Execute(_selectedClaimInformation.ChargeId);
                    SelectedClaimInformation = null;
                }
            }
        }

        public AccountsDetailsDTO SelectedAccountClaimInformation
        {
            get
            {
                return _selectedAccountClaimInformation;
            }
            set
            {
                SetProperty(ref _selectedAccountClaimInformation, value);

                // Works like SelectedClaimInformation, but passes ClaimId to
                // SelectedAccountClaimCommand.
                if (_selectedAccountClaimInformation != null && SelectedAccountClaimCommand.CanRun)
                {
                    SelectedAccountClaimCommand.Execute(_selectedAccountClaimInformation.ClaimId);
                    SelectedAccountClaimInformation = null;
                }
            }
        }

        public string Show
        {
            get
            {
                return _show;
            }

            set
            {
                SetProperty(ref _show, value);

            }
        }

        public bool IsClaimListEnabled
        {
            get
            {
                return _isClaimListEnabled;
            }
            set
            {
                SetProperty(ref _isClaimListEnabled, value);
            }
        }
        #endregion

        #region - Methods -
        public RelayCommand<string> SelectedClaimCommand { get; private set; }
        /// <summary>
        /// Disables the command during the fetch so the selection setters ignore a second tap. An
        /// empty chargeId skips the fetch but still re-enables the command.
        /// </summary>
        private async Task SelectedClaim(string chargeId)
        {
            SelectedClaimCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Claim, PageName);
            if (!String.IsNullOrEmpty(chargeId))
            {
                ShowMainLoader = true;
                await GetClaimDetails(chargeId, true);
                ShowMainLoader = false;
            }
            SelectedClaimCommand.CanRun = true;
        }

        public RelayCommand<string> SelectedAccountClaimCommand { get; private set; }

        private async Task SelectedAccountClaim(string claimId)
        {
            if (!String.IsNullOrEmpty(claimId))
            {
                SelectedAccountClaimCommand.CanRun = false;
                if (!String.IsNullOrEmpty(claimId))
                {
                    ShowMainLoader = true;
                    await GetClaimDetails(claimId, true);
                    ShowMainLoader = false;
                }
                SelectedAccountClaimCommand.CanRun = true;
            }
        }

        public RelayCommand LoadMoreCommand { get; private set; }

        /// <summary>
        /// Continues only once a load has enabled the list. Setting IsNewSearch to false keeps
        /// FullClaimsList, so the next page is appended.
        /// </summary>
        private void LoadMore()
        {
            if (IsListEnabled)
            {
                IsLoaded = false;
                IsNewSearch = false;
                GetFilteredList();
            }
        }

        public RelayCommand NewSearchCommand { get; private set; }
        /// <summary>
        /// CurrentPage is reset to 0 because GetFilteredList increments it before requesting, so
        /// the request asks for page 1.
        /// </summary>
        private async Task NewSearch()
        {
            CurrentPage = 0;
            IsNewSearch = true;
            GetFilteredList();
        }
        public RelayCommand GoToFiltersCommand { get; private set; }

        private async Task GoToFilters()
        {
            GoToFiltersCommand.CanRun = false;
            // Null filter values are replaced by empty strings before being handed to the filter
            // page.
            if (string.IsNullOrEmpty(Search))
            {
                Search = "";
            }
            if (string.IsNullOrEmpty(Sort))
            {
                Sort = "";
            }
            if (string.IsNullOrEmpty(Show))
            {
                Show = "";
            }
            await Navigation.PushAsync<ClaimFilterViewModel>(new { Sort, StartDate, EndDate, CustomDateSelected, Search, Show });
            AnalyticsHelper.Track(PageName.Filters, PageName);
            GoToFiltersCommand.CanRun = true;
        }

        /// <summary>
        /// Increments the page before building the request, so callers reset CurrentPage to 0 to
        /// get page 1. Being async void, it returns to its callers at the first await, before the
        /// list is updated.
        /// </summary>
        protected override async void GetFilteredList()
        {
            CurrentPage++;
            ShowMainLoader = true;
            if (IsNewSearch)
            {
                FullClaimsList = new InfiniteScrollCollection<Claim>();
            }

            var advancedFilter = new AdvancedFilter
            {
                SortOrder = DetermineSortOrder(),
                ClaimStatus = DetermineClaimStatus(),
                StartDate = DetermineStartDate(),
                EndDate = DetermineEndDate(),
                SearchPhrase = DetermineSearchPhrase()
            };

            // Pages hold 25 claims. With a TotalCount of 60, successive calls ask for pages 1, 2
            // and 3 and receive 25, 25 and 10 claims.
            var request = new FetchClaimsListCommand
            {
                employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = accountService.CurrentUser.SessionID,
                Page = CurrentPage,
                PageSize = 25,
                Filter = null,
                AdvancedFilter = advancedFilter
            };

            var response = await claimService.FetchClaimsList(request);
            var isSuccessful = await HandleResponseAsync(response);
            // With a null response the lifted comparison gives false, which hides the claim list.
            IsClaimListEnabled = (response?.TotalCount > 0);
            ShowMainLoader = false;
            IsBusy = false;

            // The claim data is used only when HandleResponseAsync accepts the response. A
            // response that arrives but reports failure goes to the failure alerts instead.
            if (isSuccessful && response != null)
            {
                if (response.IsSuccessful)
                {
                    HandleClaimsListSuccess(response);
                }
                else
                {
                    HandleTransactionListFail(response);
                }
            }
        }

        /// <summary>
        /// Replaces ClaimsList with the new page while FullClaimsList grows. An empty page still
        /// enables the list but shows the list text instead.
        /// </summary>
        private void HandleClaimsListSuccess(ClaimsListDTO response)
        {
            TotalNumberOfItems = response.TotalCount;
            ClaimsList = new InfiniteScrollCollection<Claim>(response.ClaimsList);
            if (ClaimsList.Count > 0)
            {
                IsListEnabled = true;
                IsListTextEnabled = false;
                foreach (var claimList in ClaimsList)
                {
                    FullClaimsList.Add(claimList);
                }

            }
            else
            {
                IsListTextEnabled = true;
                IsListEnabled = true;
            }

            // Fetching stops once the accumulated count equals the total. After pages of 25, 25
            // and 10 for a total of 60, the count is 60 and CanFetch becomes false.
            if (FullClaimsList.Count == TotalNumberOfItems)
            {
                CanFetch = false;
            }
            else
            {
                CanFetch = true;
            }
        }

        private async void HandleTransactionListFail(ClaimsListDTO response)
        {
            // The "A000" code gets the no-results text; any other code gets the web service
            // failure text.
            if (response.WebSuccessFail.Equals("A000"))
            {
                await DisplayAlert(null, Strings.SuccessNoResultsPopupText, Strings.Ok);
            }
            else
            {
                await DisplayAlert(null, Strings.FailedWebServicePopupText, Strings.Ok);
            }
        }

        private string DetermineClaimStatus()
        {
            // An empty status, or "ALL" in any letter case, becomes null so no status filter is
            // sent. Any other value is passed unchanged.
            if (!string.IsNullOrEmpty(Show) && !(Show.ToUpper().Equals("ALL")))
            {
                return Show;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the details for one charge. On success, openClaimDetails chooses between pushing
        /// the details page and sending "refreshClaimDetails". Nothing further happens when
        /// HandleResponseAsync rejects the response.
        /// </summary>
        public async Task GetClaimDetails(string chargeId, bool openClaimDetails = true)
        {
            var request = new ClaimCommand
            {
                chargeId = chargeId,
                employeeId = accountService.CurrentUser?.SelectedEmployer?.EmployeeID,
                sessionId = accountService.CurrentUser?.SessionID,
            };

            var response = await claimService.FetchClaimDetails(request);

            var isSuccessful = await HandleResponseAsync(response);

            if (isSuccessful)
            {
                // Documents saved on the device are matched to the response by ClaimIdDecoded and
                // appended to its ClaimDocs. The saved path goes into imageId and the saved name
                // into recievedDate.
                var docsSaved = await BlobCache.Secure.GetAllObjects<SavedDocs>();
                var thisClaimSavedDocs = docsSaved.Where(arg => arg.ClaimIdDecoded == response.ClaimIdDecoded).ToList();
                foreach (var savedDoc in thisClaimSavedDocs)
                {
                    var claimDocsLocal = new ClaimDocs
                    {
                        imageId = savedDoc.Path,
                        recievedDate = savedDoc.Name
                    };
                    response.ClaimDocs.Add(claimDocsLocal);
                }

                // The merged details are stored on the claim service before navigation or the
                // refresh message, so they are already in place when either happens.
                claimService.ClaimDetails = response;

                if (openClaimDetails)
                {
                    await Navigation.PushAsync<ClaimDetailsViewModel>();
                    ShowMainLoader = false;
                }
                else
                {
                    MessagingCenter.Send((object)this, "refreshClaimDetails");
                }
            }
        }        
        #endregion

        public ClaimSearchViewModel(IAccountService accountService, IClaimService claimService)
        {
            this.accountService = accountService;
            this.claimService = claimService;

            LoadMoreCommand = new RelayCommand(LoadMore, true);

            NewSearchCommand = new RelayCommand(async () => await NewSearch(), true);

            GoToFiltersCommand = new RelayCommand(async () => await GoToFilters(), true);

            SelectedClaimCommand = new RelayCommand<string>(async (arg) => await SelectedClaim(arg), true);

            SelectedAccountClaimCommand = new RelayCommand<string>(async (arg) => await SelectedAccountClaim(arg), true);

            // Sends "Idle" with true and saves the flag, so the message goes out only while the
            // stored setting is false.
            if (!SettingsHelper.GetSettingsBoolean("Idle"))
            {
                MessagingCenter.Send((object)this, "Idle", true);
                SettingsHelper.SaveSettings("Idle", true);
            }

            // A filter change restarts paging: CurrentPage 0 and a fresh FullClaimsList give page
            // 1 in an empty list. IsNewSearch is not set here, because the list is replaced
            // directly.
            MessagingCenter.Subscribe<object, SearchFilter>((object)this, "UpdateFilters", (arg1, arg2) =>
            {
                Search = arg2.SearchPhrase;
                Sort = arg2.Sort;
                StartDate = arg2.StartDate;
                EndDate = arg2.EndDate;
                Show = arg2.Show;
                CustomDateSelected = arg2.CustomDateSelected;
                CurrentPage = 0;
                FullClaimsList = new InfiniteScrollCollection<Claim>();
                GetFilteredList();
            });
        }

        public override async Task Init()
        {
            await base.Init();
            // Each init clears the accumulated claims and loads page 1.
            CurrentPage = 0;
            FullClaimsList = new InfiniteScrollCollection<Claim>();
            GetFilteredList();
        }
    }
}
