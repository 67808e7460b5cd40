/*
 * Drives a tabbed dashboard: a home carousel of account cards, a paged transactions list, a paged
 * and filterable claim list, and a coverage tab. Init fetches and sorts the accounts, builds the
 * carousel from them, and starts the first transaction and claim loads. It then shows one-time
 * prompts and popups. Each list is an InfiniteScrollCollection whose load, can-load and after-load
 * callbacks share the CanFetch, IsLoaded and total-count state kept here. The constructor must run
 * first, since it creates the commands, the empty collections and the MessagingCenter handlers
 * that later reloads, idle timeouts and logout go through.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.Controls;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Models;
using EvroRa.Pages;
using EvroRa.Pages.Shared;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;
using EvroRa.Services.Interface;
using EvroRa.ViewModel.Shared;
using EvroRa.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Per-account display values such as balances, enrollment state and HSA advance texts live
    /// here as single view-model properties. GenerateCarouselEntryWithAccountInformation and
    /// SetEnrollmentState overwrite them for each account, and the current values are then copied
    /// into that account's Carousel entry.
    /// </summary>
    public class DashboardViewModel : AppViewModel
    {
        public bool ShowPayProvider
        {
            get => _showPayProvider;
            set => SetProperty(ref _showPayProvider, value);
        }

        /// <summary>
        /// Only the SelectedIndex setter changes CurrentPage after the constructor sets it to Home.
        /// </summary>
        public PageName CurrentPage { get; private set; }

        /// <summary>
        /// Because PageName reports CurrentPage, tracking calls that pass PageName (pay provider,
        /// reimburse, chat and stages) record whichever tab is selected at that moment.
        /// </summary>
        protected override PageName PageName => CurrentPage;

        /// <summary>
        /// Holds the most recent timeout popup; a new one is built for each idle warning that gets
        /// through the _isTimeoutShowing check.
        /// </summary>
        private TimeoutWarningPopup _warningPopUp;
        /// <summary>
        /// Set while a timeout warning popup is open, so further "ActivateIdle" warnings return
        /// early instead of stacking popups; the popup's callback clears it whatever the user
        /// chose.
        /// </summary>
        private bool _isTimeoutShowing = false;

        private bool _showLoader;

        public bool ShowLoader
        {
            get => _showLoader;
            set => SetProperty(ref _showLoader, value);
        }

        /// <summary>
        /// -1 means the total is not known yet. GetClaimList resets it to -1 so its OnLoadMore
        /// fetches a first page. Once a response has set it, OnCanLoadMore and OnAfterLoadMore
        /// compare the loaded count with it.
        /// </summary>
        public long TotalNumberOfClaims { get; set; } = -1;
        /// <summary>
        /// Uses the same -1 convention for transactions. GetAccountDetails resets it for each new
        /// collection, and OnLoadMore fetches while it is -1 or differs from the loaded count. Once
        /// a response arrives it holds the server's totalCount cast to int.
        /// </summary>
        public int TotalNumberOfTransactions { get; set; } = -1;
        private bool _showPayProvider = true;
        /// <summary>
        /// The claim and transaction collections share this one flag. It is cleared when a page
        /// comes back empty or the loaded count reaches the total, and reopened by
        /// GetAccountDetails, RefreshClaimStatus and the claim filter setter. Reopening it for one
        /// list therefore also changes the other list's OnCanLoadMore result.
        /// </summary>
        private bool _canFetch = true;

        public bool CanFetch
        {
            get => _canFetch;
            set => SetProperty(ref _canFetch, value);
        }

        /// <summary>
        /// True when no load is in progress. LoadMoreClaims sets it false before asking for a page,
        /// and each collection's OnAfterLoadMore sets it back to true. Several OnCanLoadMore checks
        /// only allow a load while it is false.
        /// </summary>
        private bool _isLoaded = true;

        public bool IsLoaded
        {
            get => _isLoaded;
            set => SetProperty(ref _isLoaded, value);
        }

        private ObservableCollection<ChartDataPoint> _data;

        public ObservableCollection<ChartDataPoint> Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        private List<HSAData> _dataHSA;

        public List<HSAData> DataHSA
        {
            get => _dataHSA;
            set => SetProperty(ref _dataHSA, value);
        }

        private string _totalSpent;

        public string TotalSpent
        {
            get => _totalSpent;
            set => SetProperty(ref _totalSpent, value);
        }
        private string _coverageURL;

        public string CoverageURL
        {
            get => _coverageURL;
            set => SetProperty(ref _coverageURL, value);
        }

        private bool _isShowRecent;

        public bool IsShowRecent
        {
            get => _isShowRecent;
            set => SetProperty(ref _isShowRecent, value);
        }

        private bool _isHSA;

        public bool IsHSA
        {
            get => _isHSA;
            set => SetProperty(ref _isHSA, value);
        }

        private bool _IsNotNotional;

        public bool IsNotNotional
        {
            get => _IsNotNotional;
            set => SetProperty(ref _IsNotNotional, value);
        }

        private bool _isFSA;

        public bool IsFSA
        {
            get => _isFSA;
            set => SetProperty(ref _isFSA, value);
        }

        private bool _isDisplayInShowRecent;

        public bool IsDisplayInShowRecent
        {
            get => _isDisplayInShowRecent;
            set => SetProperty(ref _isDisplayInShowRecent, value);
        }

        private bool _shouldShowReimburseMyself;

        public bool ShouldShowReimburseMyself
        {
            get => _shouldShowReimburseMyself;
            set => SetProperty(ref _shouldShowReimburseMyself, value);
        }

        private double _arrowUpOpacity;

        public double ArrowUpOpacity
        {
            get => _arrowUpOpacity;
            set => SetProperty(ref _arrowUpOpacity, value);
        }

        private bool _hasHSAODAccount;

        public bool HasHSAODAccount
        {
            get => _hasHSAODAccount;
            set => SetProperty(ref _hasHSAODAccount, value);
        }

        /// <summary>
        /// Backed by _isAccesibleArrowUpImage, declared near the end of the class, which starts as
        /// true.
        /// </summary>
        public bool IsAccesibleArrowUpImage
        {
            get => _isAccesibleArrowUpImage;
            set => SetProperty(ref _isAccesibleArrowUpImage, value);
        }


        private string _hSABalance;

        public string HSABalance
        {
            get => _hSABalance;
            set => SetProperty(ref _hSABalance, value);
        }

        private string _accountName;

        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }

        private string _hsaChartDescription;

        public string HsaChartDescription
        {
            get => _hsaChartDescription;
            set => SetProperty(ref _hsaChartDescription, value);
        }

        private string _fsaChartDescription;

        public string FsaChartDescription
        {
            get => _fsaChartDescription;
            set => SetProperty(ref _fsaChartDescription, value);
        }

        private string _spendingIn;

        public string SpendingIn
        {
            get => _spendingIn;
            set => SetProperty(ref _spendingIn, value);
        }

        private string _spendingInDescription;

        public string SpendingInDescription
        {
            get => _spendingInDescription;
            set => SetProperty(ref _spendingInDescription, value);
        }

        private string _totalSpentWithLabel;

        public string TotalSpentWithLabel
        {
            get => _totalSpentWithLabel;
            set => SetProperty(ref _totalSpentWithLabel, value);
        }

        private string _currentPositionDescription;

        public string CurrentPositionDescription
        {
            get => _currentPositionDescription;
            set => SetProperty(ref _currentPositionDescription, value);
        }

        private ObservableCollection<Carousel> _homeList;

        public ObservableCollection<Carousel> HomeList
        {
            get => _homeList;
            set => SetProperty(ref _homeList, value);
        }

        private InfiniteScrollCollection<Transaction> _transactionsList;

        public InfiniteScrollCollection<Transaction> TransactionsList
        {
            get => _transactionsList;
            set => SetProperty(ref _transactionsList, value);
        }

        private InfiniteScrollCollection<Transaction> _recentActTransactionsList;

        public InfiniteScrollCollection<Transaction> RecentActTransactionsList
        {
            get => _recentActTransactionsList;
            set => SetProperty(ref _recentActTransactionsList, value);
        }

        private InfiniteScrollCollection<Claim> _claimsList;

        public InfiniteScrollCollection<Claim> ClaimsList
        {
            get => _claimsList;
            set
            {
                // The explicit notification runs on every assignment, in addition to whatever
                // SetProperty raises.
                SetProperty(ref _claimsList, value);
                RaisePropertyChanged("ClaimsList");
            }
        }

        /// <summary>
        /// This is a null-lifted comparison. When ClaimsList is null, null &lt;= 0 is false, so
        /// IsEmpty is false and IsNotEmpty is true; only a non-null list with no items counts as
        /// empty.
        /// </summary>
        public bool IsEmpty => ClaimsList?.Count <= 0;

        public bool IsNotEmpty => !IsEmpty;

        private List<AccountOverviewDTO> _accountNames;

        public List<AccountOverviewDTO> AccountNames
        {
            get => _accountNames;
            set => SetProperty(ref _accountNames, value);
        }

        private Color _showRecent = Color.Transparent;

        public Color ShowRecent
        {
            get => _showRecent;
            set => SetProperty(ref _showRecent, value);
        }

        private int _bulletLength;

        public int BulletLength
        {
            get => _bulletLength;
            set => SetProperty(ref _bulletLength, value);
        }

        private int _position;

        public int Position
        {
            get => _position;
            set
            {
                SetProperty(ref _position, value);
                // UpdateFivestages runs before the rest of the setter, so stage visibility follows
                // the new position even when the setter returns early for the qme slide.
                UpdateFivestages();
                /// 0 means qme carousel
                if (_position == 0 && BulletLength > 1)
                {
                    // With more than one card, position 0 is the qme slide. The description reads
                    // slide 1 of BulletLength, the up arrow and recent-activity colour are hidden,
                    // and the alert for the first account is evaluated.
                    CurrentPositionDescription = string.Format(Resources.Strings.CurrentPositionDescription, _position + 1, BulletLength);
                    ShowRecent = Color.Transparent;
                    ArrowUpOpacity = 0;
                    HandleAccountAlert(_position);
                    return;
                }

                // minus one to utilize the accounts in dashboard since qme carousel takes position 0
                var position = BulletLength > 1 ? Position > 0 ? Position - 1 : 0 : 0;
                // The local index maps carousel slides to _accounts. With BulletLength 4 (three
                // accounts plus qme), Position 2 gives index 1, the description reads slide 3 of
                // 4, and _accounts[1] drives the alert and arrow. With one card or fewer, every
                // position maps to index 0.
                CurrentPositionDescription = string.Format(Resources.Strings.CurrentPositionDescription, position + 2, BulletLength);
                // Without loaded accounts or employer settings, the account-specific display is
                // left as it was and only the description above changes.
                if (_accounts != null && accountService.EmployerSettings != null)
                {
                    ShowPayProvider = !accountService.EmployerSettings.DisablePayProvider;
                    HandleAccountAlert(position);

                    // The account name is matched case-insensitively as a substring. Any name
                    // containing "fsa" or "hsa" shows the up arrow and a white recent-activity
                    // background; every other account hides both.
                    if (_accounts[position].AccountName.ToLower().Contains("fsa") || _accounts[position].AccountName.ToLower().Contains("hsa"))
                    {
                        ArrowUpOpacity = 1;
                        ShowRecent = Color.White;
                    }
                    else
                    {
                        ArrowUpOpacity = 0;
                        ShowRecent = Color.Transparent;
                    }
                }
            }
        }

        private string _title = Resources.Strings.HomeNavTitle;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool _refreshing;

        public bool Refreshing
        {
            get => _refreshing;
            set => SetProperty(ref _refreshing, value);
        }

        private int _selectedIndex;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // The previous page is captured before CurrentPage changes, so analytics can
                // record the move from it to the new tab.
                var oldPage = CurrentPage;
                SetProperty(ref _selectedIndex, value);
                // Index 0 is home, 1 transactions, 2 claim status and 3 coverage. Any other value
                // leaves Title and CurrentPage unchanged.
                switch (_selectedIndex)
                {
                    case 0:
                        Title = Resources.Strings.HomeNavTitle;
                        CurrentPage = PageName.Home;
                        // A BulletLength of at least 3 means the qme slide plus two or more
                        // accounts. Returning home then scrolls the carousel back to the qme slide
                        // through the Position setter.
                        if (BulletLength >= 3)
                        {
                            Position = 0;
                        }

                        // Re-evaluates the first account's message now that the home tab is
                        // selected; the other tabs clear CustomAlertIsShown directly.
                        HandleAccountAlert();
                        break;
                    case 1:
                        Title = Resources.Strings.Transactions;
                        CurrentPage = PageName.Transactions;
                        CustomAlertIsShown = false;
                        break;
                    case 2:
                        Title = Resources.Strings.ClaimStatus;
                        CurrentPage = PageName.ClaimStatus;
                        CustomAlertIsShown = false;
                        break;
                    case 3:
                        Title = Resources.Strings.Coverage;
                        CurrentPage = PageName.Coverage;
                        CustomAlertIsShown = false;
                        // The coverage tab starts with ShowLoader set.
                        ShowLoader = true;
                        break;
                }

                // Any non-negative index is tracked, including one outside 0 to 3, which then
                // reports the unchanged CurrentPage as both old and new page.
                if (_selectedIndex > -1)
                {
                    AnalyticsHelper.Track(CurrentPage, oldPage);
                    AnalyticsHelper.Track(CurrentPage);
                }
            }
        }

        /// <summary>
        /// These are filter names passed to GetClaimList; RefreshClaimStatus maps
        /// SelectedClaimFilterIndex 1 and 2 to them.
        /// </summary>
        private const string FilterActionRequired = "Action Required";
        private const string FilterUnsubmitted = "Unsubmitted";
        /// <summary>
        /// The page sizes also drive the page number. With 50 claims loaded, 50 / 25 = 2, so the
        /// next request asks for page 3. Integer division means a partly filled last page, say 30
        /// items, asks for page 2 again.
        /// </summary>
        private const int ClaimsListPageSize = 25;
        private const int TransactionsListPageSize = 25;

        private readonly IAccountService accountService;
        private readonly IClaimService claimService;
        private readonly IEmployeeService _employeeService;
        /// <summary>
        /// Records the page that opened the dashboard; HandleRatingsPopup only offers a rating when
        /// this is PaymentProcessSuccessful.
        /// </summary>
        private readonly PageName fromPage;
        /// <summary>
        /// Init builds this fresh and then copies it into HomeList in one step.
        /// </summary>
        private ObservableCollection<Carousel> tempList;
        /// <summary>
        /// GetAccounts sorts this list by AccountStatus and only assigns it for a non-empty result,
        /// so it is either null or holds at least one account. Carousel slides after the qme slide
        /// index into it by Position minus one.
        /// </summary>
        private List<AccountOverviewDTO> _accounts;
        private readonly IFeatureFlagManager featureFlagManager;

        private int _selectedClaimFilterIndex;

        public int SelectedClaimFilterIndex
        {
            get => _selectedClaimFilterIndex;
            set
            {
                // Each filter change replaces ClaimsList with a new collection and reopens
                // CanFetch. It then starts the first load through LoadMoreClaims without awaiting
                // it.
                SetProperty(ref _selectedClaimFilterIndex, value);
                CustomAlertIsShown = false;
                CanFetch = true;
                try
                {
                    // Index 1 shows action-required claims, 2 unsubmitted claims, and any other
                    // value all claims. The filtered lists keep the server's order and skip
                    // HandleResponseAsync. Only the unfiltered list sorts each page, updates
                    // IsClaimListEnabled and mirrors itself into claimService.ClaimsList after
                    // each load.
                    if (SelectedClaimFilterIndex == 1)
                    {
                        ClaimsList = new InfiniteScrollCollection<Claim>
                        {
                            OnLoadMore = async () =>
                            {
                                var claims = new List<Claim>();

                                // Reads the collection being filled, so the requested page
                                // advances as each batch is appended.
                                var pagesLoaded = ClaimsList.Count / ClaimsListPageSize;

                                var request = new FetchClaimsListCommand
                                {
                                    employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                                    sessionId = accountService.CurrentUser.SessionID,
                                    Page = pagesLoaded + 1,
                                    PageSize = ClaimsListPageSize
                                };

                                var response = await claimService.FetchActionRequiredClaimsList(request);

                                // A null response still returns an empty page, which then closes
                                // CanFetch below.
                                if (response != null)
                                {
                                    TotalNumberOfClaims = response.TotalCount;
                                    claims = response.ClaimsList ?? claims;
                                }

                                if (claims.Count == 0)
                                {
                                    CanFetch = false;
                                }

                                return claims;
                            },
                            OnCanLoadMore = () => ((!IsLoaded) && (CanFetch)) || ClaimsList.Count < TotalNumberOfClaims,
                            OnAfterLoadMore = () =>
                            {
                                IsLoaded = true;
                                // Reaching exactly the server total closes CanFetch. The setter
                                // does not reset TotalNumberOfClaims, so until the first response
                                // arrives the comparison uses the previous list's total.
                                if (ClaimsList.Count == TotalNumberOfClaims)
                                {
                                    CanFetch = false;
                                }

                                RaisePropertyChanged("ClaimsList");
                            }
                        };
                    }
                    else if (SelectedClaimFilterIndex == 2) // Unsubmitted Claims
                    {
                        ClaimsList = new InfiniteScrollCollection<Claim>
                        {
                            OnLoadMore = async () =>
                            {
                                var claims = new List<Claim>();

                                var pagesLoaded = ClaimsList.Count / ClaimsListPageSize;

                                var request = new FetchClaimsListCommand
                                {
                                    employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                                    sessionId = accountService.CurrentUser.SessionID,
                                    Page = pagesLoaded + 1,
                                    PageSize = ClaimsListPageSize
                                };

                                var response = await claimService.FetchUnsubmittedClaimsList(request);

                                if (response != null)
                                {
                                    TotalNumberOfClaims = response.TotalCount;
                                    claims = response.ClaimsList ?? claims;
                                }

                                if (claims.Count == 0)
                                {
                                    CanFetch = false;
                                }

                                return claims;
                            },
                            OnCanLoadMore = () => ((!IsLoaded) && (CanFetch)) || ClaimsList.Count < TotalNumberOfClaims,
                            OnAfterLoadMore = () =>
                            {
                                IsLoaded = true;
                                if (ClaimsList.Count == TotalNumberOfClaims)
                                {
                                    CanFetch = false;
                                }

                                RaisePropertyChanged("ClaimsList");
                            }
                        };
                    }
                    else
                    {
                        ClaimsList = new InfiniteScrollCollection<Claim>
                        {
                            OnLoadMore = async () =>
                            {
                                var claims = new List<Claim>();

                                var pagesLoaded = ClaimsList.Count / ClaimsListPageSize;

                                var request = new FetchClaimsListCommand
                                {
                                    employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                                    sessionId = accountService.CurrentUser.SessionID,
                                    Page = pagesLoaded + 1,
                                    PageSize = ClaimsListPageSize
                                };

                                var response = await claimService.FetchClaimsList(request);
                                // Claims are taken only when HandleResponseAsync returns true and
                                // the response is non-null; otherwise an empty page is returned.
                                if (await HandleResponseAsync(response) && response != null)
                                {
                                    IsClaimListEnabled = response.TotalCount > 0;
                                    TotalNumberOfClaims = response.TotalCount;
                                    if (response.ClaimsList != null)
                                    {
                                        // Sorting happens per fetched page, so the order across
                                        // pages follows the server's paging rather than one
                                        // overall date order.
                                        claims = response.ClaimsList.OrderByDescending(x => x.DateOfServiceFormatted).ToList();
                                    }
                                }

                                return claims;
                            },
                            OnCanLoadMore = () => ((!IsLoaded) && (CanFetch)) || ClaimsList.Count < TotalNumberOfClaims,
                            OnAfterLoadMore = async () =>
                            {
                                IsLoaded = true;
                                // Mirrors the collection into claimService after each page, so the
                                // service holds the same instance this view model fills.
                                claimService.ClaimsList = ClaimsList;
                                if (ClaimsList.Count == TotalNumberOfClaims)
                                {
                                    CanFetch = false;
                                }

                                RaisePropertyChanged("ClaimsList");
                            }
                        };
                    }

                    // The load is not awaited, so the setter returns at once. Faults inside the
                    // load are caught by LoadMoreClaims itself, not by the catch below.
                    LoadMoreClaims();
                }
                
                catch (Exception e)
                {
                    Crashes.TrackError(new ApplicationException("Error updating index on Dashboard", e));
                }
                // This runs even if building the collection failed, assigning whatever ClaimsList
                // holds at that point.
                claimService.ClaimsList = ClaimsList;
            }
        }

        private AccountOverviewDTO _selectedTransactionFilterTab;

        public AccountOverviewDTO SelectedTransactionFilterTab
        {
            get => _selectedTransactionFilterTab;
            set
            {
                // The value must not be null, since its HasInvestmentBalance is read at once.
                // GetAccounts only assigns the first account of a non-empty list.
                SetProperty(ref _selectedTransactionFilterTab, value);
                CustomAlertIsShown = false;
                HasInvestmentBalance = _selectedTransactionFilterTab.HasInvestmentBalance;
                // Clears the old collection before GetAccountDetailsCommand builds a new one for
                // the chosen account's Id.
                TransactionsList.Clear();
                GetAccountDetailsCommand.Execute(null);
            }
        }

        private bool _refreshingClaimStatus;

        public bool RefreshingClaimStatus
        {
            get => _refreshingClaimStatus;
            set => SetProperty(ref _refreshingClaimStatus, value);
        }

        private Claim _selectedClaimInformation;

        public Claim SelectedClaimInformation
        {
            get => _selectedClaimInformation;
            set
            {
                SetProperty(ref _selectedClaimInformation, value);
                // Selecting a claim runs SelectedClaimCommand with its ChargeId and then resets
                // the selection to null. That reset re-enters this setter and does nothing, and it
                // lets the same claim be selected again. If the command is busy, the selection
                // stays set.
                if (_selectedClaimInformation != null)
                {
                    if (SelectedClaimCommand.CanRun)
                    {
                        SelectedClaimCommand.Execute(_selectedClaimInformation.ChargeId);
                        SelectedClaimInformation = null;
                    }
                }
            }
        }

        private AccountsDetailsDTO _selectedAccountClaimInformation;

        public AccountsDetailsDTO SelectedAccountClaimInformation
        {
            get => _selectedAccountClaimInformation;
            set
            {
                SetProperty(ref _selectedAccountClaimInformation, value);
                // Account-level items follow the same pattern, but only items with a non-empty
                // ClaimId trigger the command; any other item simply remains the selected value.
                if (_selectedAccountClaimInformation != null && !string.IsNullOrEmpty(_selectedAccountClaimInformation.ClaimId))
                {
                    if (SelectedAccountClaimCommand.CanRun)
                    {
                        SelectedAccountClaimCommand.Execute(_selectedAccountClaimInformation.ClaimId);
                        SelectedAccountClaimInformation = null;
                    }
                }
            }
        }

        public EvroRa.Common.RelayCommand HsaodCommand { get; private set; }
        public EvroRa.Common.RelayCommand ChatCommand { get; private set; }

        public EvroRa.Common.RelayCommand StagesCommand { get; private set; }

        public EvroRa.Common.RelayCommand LoadMoreTransactionsCommand { get; private set; }
        public EvroRa.Common.RelayCommand<InvestmentStageSummary> FiveStageCommand { get; private set; }

        /// <summary>
        /// CanRun is cleared around the navigation so repeated taps cannot push the page twice. The
        /// same bracket is used by the other command methods below.
        /// </summary>
        private async Task Hsaod()
        {
            HsaodCommand.CanRun = false;
            await Navigation.PushAsync<HsaOnDemandViewModel>();
            AnalyticsHelper.Track(PageName.HealthSavingsAccountOnDemand, CurrentPage);
            HsaodCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand LoadMoreClaimsCommand { get; private set; }

        private async Task LoadMoreClaims()
        {
            try
            {
                LoadMoreClaimsCommand.CanRun = false;

                AnalyticsHelper.Track(UserTapped.LoadMoreClaims, CurrentPage);
                // Setting IsLoaded false first lets OnCanLoadMore pass its first clause. If
                // CanLoadMore is still false, no page is requested. Failures are reported to
                // Crashes, and the command is re-enabled on both paths.
                IsLoaded = false;
                if (ClaimsList.CanLoadMore)
                {
                    await ClaimsList.LoadMoreAsync();
                }

                // ClaimStatus is tracked after every attempt, whether or not a page was fetched.
                AnalyticsHelper.Track(PageName.ClaimStatus, CurrentPage);

                LoadMoreClaimsCommand.CanRun = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LoadMoreClaimsCommand.CanRun = true;
            }
        }

        public EvroRa.Common.RelayCommand SettingsCommand { get; private set; }

        private async Task Settings()
        {
            SettingsCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Settings, CurrentPage);
            await Navigation.PushAsync<SettingsPageViewModel>();
            AnalyticsHelper.Track(PageName.Settings, CurrentPage);
            SettingsCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand SearchCommand { get; private set; }

        private async Task Search()
        {
            SearchCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ClaimSearch, CurrentPage);
            await Navigation.PushAsync<ClaimSearchViewModel>();
            AnalyticsHelper.Track(PageName.ClaimSearch, CurrentPage);
            SearchCommand.CanRun = true;
        }

        /// <summary>
        /// ReOpenQMEToolCommand has a public setter, unlike the other commands; the constructor
        /// binds it to OnReOpenQMETool.
        /// </summary>
        public EvroRa.Common.RelayCommand ReOpenQMEToolCommand { get; set; }

        public EvroRa.Common.RelayCommand TransactionSearchCommand { get; private set; }

        private async Task TransactionSearch()
        {
            TransactionSearchCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.TransactionSearch, CurrentPage);
            await Navigation.PushAsync<TransactionSearchViewModel>();
            AnalyticsHelper.Track(PageName.TransactionSearch, CurrentPage);
            TransactionSearchCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand GetAccountDetailsCommand { get; private set; }

        /// <summary>
        /// Load transactions from the API, using an InfiniteScrollingCollection to load transactions in batches.
        /// </summary>
        /// <param name="isShowRecent"></param>
        private async Task GetAccountDetails(bool isShowRecent = false)
        {
            // minus one to utilize the accounts in dashboard since qme carousel takes position 0
            var position = BulletLength > 1 ? Position - 1 : 0;
            // Nothing is loaded when there are no accounts. With isShowRecent false, as in every
            // call in this class, the account Id comes from SelectedTransactionFilterTab, or from
            // the first account before a tab has been chosen.
            if (_accounts != null && _accounts.Any())
            {
                string accId;
                if (isShowRecent)
                {
                    accId = _accounts[position].Id;
                }
                else
                {
                    // accId is captured once, so every later page of this collection requests the
                    // same account even if the tab changes; a tab change builds a new collection
                    // instead.
                    accId = SelectedTransactionFilterTab != null ? _selectedTransactionFilterTab.Id : _accounts[0].Id;
                }

                // A new collection starts a new paging sequence for the chosen account. CanFetch
                // is reopened here, and the last account's total is dropped.
                CanFetch = true;
                TotalNumberOfTransactions = -1;

                TransactionsList = new InfiniteScrollCollection<Transaction>
                {
                    OnLoadMore = async () =>
                    {
                        var transactions = new List<Transaction>();

                        // Fetches while the total is unknown or the loaded count differs from it.
                        // For example, a total of 60 with 50 loaded asks for page 3; at 60 loaded
                        // nothing is fetched and an empty page is returned.
                        if (TotalNumberOfTransactions == -1 || TotalNumberOfTransactions != TransactionsList?.Count)
                        {
                            var pagesLoaded = TransactionsList.Count / TransactionsListPageSize;

                            var request = new FetchTransactionsHistoryCommand
                            {
                                employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                                sessionId = accountService.CurrentUser.SessionID,
                                SavingsAccountId = accId,
                                Page = pagesLoaded + 1,
                                PageSize = TransactionsListPageSize
                            };

                            var response = await accountService.FetchTransactionsHistory(request);

                            if (response != null)
                            {
                                TotalNumberOfTransactions = (int)response.totalCount;
                                transactions = response.transactions;
                            }
                        }

                        // An empty page closes CanFetch, whether no fetch happened, the response
                        // was null or the batch was empty.
                        if (transactions.Count == 0)
                        {
                            CanFetch = false;
                        }

                        return transactions;
                    },
                    OnCanLoadMore = () => ((!IsLoaded) && (CanFetch || TotalNumberOfTransactions == -1 || TransactionsList.Count < TotalNumberOfTransactions)),
                    OnAfterLoadMore = () =>
                    {
                        // OnCanLoadMore above requires IsLoaded to be false, and then accepts any
                        // of these: CanFetch open, total unknown, or fewer items than the total.
                        // Setting IsLoaded true here therefore blocks further loads until
                        // LoadMoreClaims clears it again.
                        IsLoaded = true;
                        if (TransactionsList.Count == TotalNumberOfTransactions)
                        {
                            CanFetch = false;
                        }
                    }
                };

                // The service receives the new collection before its first page loads, so it holds
                // the same instance that later pages are appended to.
                accountService.TransactionsList = TransactionsList;
                await TransactionsList.LoadMoreAsync();
            }
        }

        public EvroRa.Common.RelayCommand NotificationsCommand { get; private set; }

        private async Task Notifications()
        {
            NotificationsCommand.CanRun = false;
            NotificationsCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand NextPositionCommand { get; private set; }

        /// <summary>
        /// Cycles through the slides. With BulletLength 4, Position 2 moves to 3, and Position 3
        /// wraps to 0 because 4 &lt;= 3 + 1. Each assignment goes through the Position setter.
        /// </summary>
        private void NextPosition()
        {
            NextPositionCommand.CanRun = false;
            if (BulletLength <= Position + 1)
            {
                Position = 0;
            }
            else
            {
                Position = Position + 1;
            }

            NextPositionCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand PayProviderCommand { get; private set; }

        /// <summary>
        /// Opens payment step 1 with the pay-provider title, an empty ClaimPreprocessDTO and true;
        /// ReimburseMyself passes false instead. The dashboard is then removed from the navigation
        /// stack.
        /// </summary>
        private async Task PayProvider()
        {
            PayProviderCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.PayProvider, PageName);
            await Navigation.PushAsync<PaymentProcessStep1ViewModel>((Resources.Strings.PayProviderScreenTitle, new ClaimPreprocessDTO(), true));
            AnalyticsHelper.Track(PageName.PaymentProcessStep1, PageName);
            Navigation.Remove(this);
            PayProviderCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand ReimburseMyselfCommand { get; private set; }

        private async Task ReimburseMyself()
        {
            ReimburseMyselfCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ReimburseMyself, PageName);
            await Navigation.PushAsync<PaymentProcessStep1ViewModel>((Resources.Strings.ReimburseMyselfScreenTitle, new ClaimPreprocessDTO(), false));
            AnalyticsHelper.Track(PageName.PaymentProcessStep1, PageName);
            Navigation.Remove(this);
            ReimburseMyselfCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand RefreshCommand { get; private set; }

        /// <summary>
        /// GetAccountDetails is wrapped in RunSafe.SafeInvoke. Refreshing and CanRun are reset once
        /// that call returns.
        /// </summary>
        private async Task Refresh()
        {
            RefreshCommand.CanRun = false;
            Refreshing = true;
            AnalyticsHelper.Track(UserTapped.PullToRefresh, CurrentPage);

            RunSafe.SafeInvoke(async () =>
            {
                await GetAccountDetails();
            });

            Refreshing = false;
            RefreshCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand GoToInvestmentCenterCommand { get; private set; }

        /// <summary>
        /// Navigation happens only when the selected employer's ShowInvestmentCenter flag is set;
        /// the command is re-enabled either way.
        /// </summary>
        private async Task GoToInvestmentCenter()
        {
            GoToInvestmentCenterCommand.CanRun = false;
            if (accountService.CurrentUser.SelectedEmployer.ShowInvestmentCenter)
            {
                await Navigation.PushAsync<InvestmentCenterViewModel>();
                AnalyticsHelper.Track(PageName.InvestmentCenter, CurrentPage);
            }

            GoToInvestmentCenterCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand GoToFSAScannerCommand { get; private set; }

        private async Task GoToFSAEligibilityScanner()
        {
            GoToFSAScannerCommand.CanRun = false;
            // The scanner is gated by the same ShowInvestmentCenter flag as the investment center.
            if (accountService.CurrentUser.SelectedEmployer.ShowInvestmentCenter)
            {
                await Navigation.PushAsync<FSAEligibilityScannerViewModel>(new Tuple<string>(Resources.Strings.EligibilityScanner));
                AnalyticsHelper.Track(PageName.FSAScanner, CurrentPage);
            }

            GoToFSAScannerCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand RefreshClaimStatusCommand { get; private set; }

        /// <summary>
        /// Reopens CanFetch and rebuilds the claim list with the filter matching
        /// SelectedClaimFilterIndex, the same mapping the filter setter uses.
        /// </summary>
        private async Task RefreshClaimStatus()
        {
            RefreshClaimStatusCommand.CanRun = false;
            CanFetch = true;
            if (SelectedClaimFilterIndex == 1)
            {
                await GetClaimList(FilterActionRequired);
            }
            else if (SelectedClaimFilterIndex == 2)
            {
                await GetClaimList(FilterUnsubmitted);
            }
            else
            {
                await GetClaimList();
            }

            RefreshClaimStatusCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand<string> SelectedClaimCommand { get; private set; }

        /// <summary>
        /// The main loader covers the details fetch. When GetClaimDetails navigates, it hides the
        /// loader itself first.
        /// </summary>
        private async Task SelectedClaim(string chargeId)
        {
            SelectedClaimCommand.CanRun = false;
            ShowMainLoader = true;
            AnalyticsHelper.Track(UserTapped.Claim, CurrentPage);
            await GetClaimDetails(chargeId);
            ShowMainLoader = false;
            SelectedClaimCommand.CanRun = true;
        }

        public EvroRa.Common.RelayCommand<string> SelectedAccountClaimCommand { get; private set; }

        private async Task SelectedAccountClaim(string claimId)
        {
            SelectedAccountClaimCommand.CanRun = false;
            // An empty claim id does nothing except re-enable the command.
            if (!string.IsNullOrEmpty(claimId))
            {
                ShowMainLoader = true;
                await GetClaimDetails(claimId);
                ShowMainLoader = false;
            }

            SelectedAccountClaimCommand.CanRun = true;
        }

        private void UpdateFivestages()
        {
            // Runs only with the five-stages feature flag. The carousel index is Position minus
            // one, clamped at 0, and ShowStages starts hidden each time. For example, three
            // accounts (BulletLength 4) at Position 2 look at _accounts[1]; BulletLength 1 or less
            // maps to index 0.
            if (featureFlagManager.IsEnabled(Features.FiveStages))
            {
                var position = BulletLength > 1 ? Position - 1 : 0;
                if (position < 0)
                {
                    position = 0;
                }

                ShowStages = false;
                var hasAccounts = _accounts != null && _accounts.Count > 0;
                // With several accounts, the qme slide (Position 0 or less) never shows stages.
                if (hasAccounts && _accounts.Count > 1 && Position <= 0)
                {
                    ShowStages = false;
                    return;
                }

                // Stages appear only for an active account that has an AccountStage; otherwise
                // StageNum keeps its earlier value. While _accounts is still null, as during early
                // Position changes, nothing is shown.
                if (_accounts != null && !_accounts[position].IsInactive())
                {
                    if (_accounts[position].AccountStage.HasValue)
                    {
                        ShowStages = true;
                        StageNum = _accounts[position].AccountStage;
                    }
                }
            }
        }

        public async Task GetClaimList(string filter = null)
        {
            try
            {
                // Shows the refresh spinner and resets the total to -1, so the new collection's
                // first OnLoadMore always fetches.
                RefreshingClaimStatus = true;
                TotalNumberOfClaims = -1;
                ClaimsList = new InfiniteScrollCollection<Claim>
                {
                    OnLoadMore = async () =>
                    {
                        var claims = new List<Claim>();

                        if (TotalNumberOfClaims == -1 || TotalNumberOfClaims != ClaimsList?.Count)
                        {
                            var pagesLoaded = ClaimsList.Count / ClaimsListPageSize;

                            var request = new FetchClaimsListCommand
                            {
                                employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                                sessionId = accountService.CurrentUser.SessionID,
                                Page = pagesLoaded + 1,
                                PageSize = ClaimsListPageSize
                            };

                            ClaimsListDTO response = null;

                            // The filter is compared with the two constants. Null or any other
                            // string loads all claims, and only that path updates
                            // IsClaimListEnabled through HandleResponseAsync.
                            if (filter != null && filter.Equals(FilterActionRequired))
                            {
                                response = await claimService.FetchActionRequiredClaimsList(request);
                            }
                            else if (filter != null && filter.Equals(FilterUnsubmitted))
                            {
                                response = await claimService.FetchUnsubmittedClaimsList(request);
                            }
                            else
                            {
                                response = await claimService.FetchClaimsList(request);
                                IsClaimListEnabled = await HandleResponseAsync(response) && response != null && response.TotalCount > 0;
                            }

                            // Here a non-null response is used even when HandleResponseAsync
                            // returned false, and every filter's page is sorted by
                            // DateOfServiceFormatted descending.
                            if (response != null)
                            {
                                TotalNumberOfClaims = response.TotalCount;
                                if (response.ClaimsList != null)
                                {
                                    claims = response.ClaimsList.OrderByDescending(x => x.DateOfServiceFormatted).ToList();
                                }
                            }
                        }

                        return claims;
                    },
                    OnCanLoadMore = () => ((!IsLoaded) && (CanFetch || TotalNumberOfClaims == -1 || ClaimsList.Count < TotalNumberOfClaims)),
                    OnAfterLoadMore = () =>
                    {
                        IsLoaded = true;
                        claimService.ClaimsList = ClaimsList;
                        if (ClaimsList.Count == TotalNumberOfClaims)
                        {
                            CanFetch = false;
                        }

                        RaisePropertyChanged("ClaimsList");
                    }
                };

                // The first page is awaited here; RefreshingClaimStatus is cleared on both success
                // and failure.
                await ClaimsList.LoadMoreAsync();
                claimService.ClaimsList = ClaimsList;

                RefreshingClaimStatus = false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(new ApplicationException("Error getting ClaimStatus", e));
                RefreshingClaimStatus = false;
            }
        }

        /// <summary>
        /// Builds the request with null-conditional access, so a missing user or employer sends
        /// null ids instead of throwing here.
        /// </summary>
        public async Task GetClaimDetails(string chargeId, bool openClaimDetails = true)
        {
            var command = new ClaimCommand
            {
                chargeId = chargeId,
                employeeId = accountService.CurrentUser?.SelectedEmployer?.EmployeeID,
                sessionId = accountService.CurrentUser?.SessionID
            };


            var response = await claimService.FetchClaimDetails(command);
            if (await HandleResponseAsync(response))
            {
                // Saved documents are read from the Secure BlobCache. Each SavedDocs whose
                // ClaimIdDecoded matches the response is appended to response.ClaimDocs, with its
                // Path as imageId and its Name as recievedDate. Each call works on a freshly
                // fetched response, so documents are not appended twice.
                var claimDocList = await BlobCache.Secure.GetAllObjects<SavedDocs>();
                var claimDocs = claimDocList.Where(arg => arg.ClaimIdDecoded == response.ClaimIdDecoded).ToList();

                foreach (var claimdoc in claimDocs)
                {
                    var savedDocs = new ClaimDocs
                    {
                        imageId = claimdoc.Path,
                        recievedDate = claimdoc.Name
                    };
                    response.ClaimDocs.Add(savedDocs);
                }

                // Stored on claimService before either branch. When openClaimDetails is false, a
                // "refreshClaimDetails" message is sent instead of pushing a new page.
                claimService.ClaimDetails = response;

                if (openClaimDetails)
                {
                    await Navigation.PushAsync<ClaimDetailsViewModel>();
                    AnalyticsHelper.Track(PageName.ClaimDetails, CurrentPage);
                    ShowMainLoader = false;
                }
                else
                {
                    MessagingCenter.Send<object>(this, "refreshClaimDetails");
                }
            }
        }

        public DashboardViewModel(IAccountService accountService,
            IClaimService claimService,
            IEmployeeService employeeService,
            PageName fromPage,
            IFeatureFlagManager featureFlagManager)
        {
            this.accountService = accountService;
            this.claimService = claimService;
            _employeeService = employeeService;
            this.fromPage = fromPage;
            this.featureFlagManager = featureFlagManager;

            // CurrentPage starts at Home without going through SelectedIndex, so no tab-change
            // analytics run for it here.
            CurrentPage = PageName.Home;

            LoadMoreClaimsCommand = new EvroRa.Common.RelayCommand(async () => await LoadMoreClaims());

            HsaodCommand = new EvroRa.Common.RelayCommand(async () =>
            {
                await Hsaod();
            });

            ChatCommand = new EvroRa.Common.RelayCommand(async () =>
                {
                    await GoToChat();
                });

            LoadMoreTransactionsCommand = new EvroRa.Common.RelayCommand(async () =>
            {
                await TransactionsList.LoadMoreAsync();
            });

            SettingsCommand = new EvroRa.Common.RelayCommand(async () => await Settings());
            PayProviderCommand = new EvroRa.Common.RelayCommand(async () => await PayProvider());
            ReimburseMyselfCommand = new EvroRa.Common.RelayCommand(async () => await ReimburseMyself());

            SettingsCommand = new EvroRa.Common.RelayCommand(async () => await Settings());
            NotificationsCommand = new EvroRa.Common.RelayCommand(async () => await Notifications());
            NextPositionCommand = new EvroRa.Common.RelayCommand(NextPosition);
            RefreshCommand = new EvroRa.Common.RelayCommand(async () => await Refresh());
            RefreshClaimStatusCommand = new EvroRa.Common.RelayCommand(async () => await RefreshClaimStatus());
            SelectedClaimCommand = new EvroRa.Common.RelayCommand<string>(
                async (arg) => await SelectedClaim(arg));
            SelectedAccountClaimCommand = new EvroRa.Common.RelayCommand<string>(
                async (arg) => await SelectedAccountClaim(arg));
            SearchCommand = new EvroRa.Common.RelayCommand(async () => await Search());
            TransactionSearchCommand = new EvroRa.Common.RelayCommand(async () => await TransactionSearch());
            GoToInvestmentCenterCommand = new EvroRa.Common.RelayCommand(async () => await GoToInvestmentCenter());
            GoToFSAScannerCommand = new EvroRa.Common.RelayCommand(async () => await GoToFSAEligibilityScanner());
            ReOpenQMEToolCommand = new EvroRa.Common.RelayCommand(async () => await OnReOpenQMETool());

            // Refreshing brackets a RunSafe.SafeInvoke call of GetAccountDetails.
            // SelectedTransactionFilterTab, Init and the "InitTransactionScrollView" message all
            // reload transactions through this command.
            GetAccountDetailsCommand = new EvroRa.Common.RelayCommand(async () =>
            {
                Refreshing = true;
                RunSafe.SafeInvoke(async () =>
                {
                    await GetAccountDetails();
                });
                Refreshing = false;
            });

            FiveStageCommand = new EvroRa.Common.RelayCommand<Controls.InvestmentStageSummary>(async (arg) => await GoToStages(arg));

            // The collections exist before Init because GetAccounts assigns
            // SelectedTransactionFilterTab, whose setter calls TransactionsList.Clear().
            RecentActTransactionsList = new InfiniteScrollCollection<Transaction>();
            TransactionsList = new InfiniteScrollCollection<Transaction>();
            CurrentPositionDescription = string.Format(Resources.Strings.CurrentPositionDescription, 1, BulletLength);
            IsDisplayInShowRecent = true;
            HomeList = new ObservableCollection<Carousel>();
            SpendingIn = Resources.Strings.MySpendingIn;
            ClaimsList = new InfiniteScrollCollection<Claim>();
            // Comparing the nullable result with false means missing employer settings hide the
            // reimburse option. It shows only when DisableReimburseMyself is explicitly false.
            ShouldShowReimburseMyself = accountService.EmployerSettings?.DisableReimburseMyself == false;
            // The idle handlers are registered before the "Idle" message below is sent; a true
            // value leaves the "ActivateIdle" subscription in place.
            RegisterHandlesForInactivity();
            // The "Idle" setting is sent and saved only while it is not yet stored as true, so
            // later dashboards skip this message.
            if (!SettingsHelper.GetSettingsBoolean("Idle"))
            {
                MessagingCenter.Send<object, bool>(this, "Idle", true);
                SettingsHelper.SaveSettings("Idle", true);
            }

            // Without employer settings, chat stays disabled and ShowPayProvider keeps its default
            // of true.
            if (accountService.EmployerSettings != null)
            {
                IsChatEnabled = !accountService.EmployerSettings.DisableDisplayChat;
                ShowPayProvider = !accountService.EmployerSettings.DisablePayProvider;
            }

            // "reloadClaimsList" carries a claim id and an open-details flag. An empty id reloads
            // the claim list and then the transactions. Otherwise the claim's details are fetched
            // and either opened or refreshed through the "refreshClaimDetails" message.
            MessagingCenter.Subscribe<object, Tuple<string, bool>>(this, "reloadClaimsList", async (sender, args) =>
            {
                var claimId = args.Item1;
                var openDetails = args.Item2;
                if (string.IsNullOrEmpty(claimId))
                {
                    await RefreshClaimStatus();
                    await Refresh();
                }
                else
                {
                    await GetClaimDetails(claimId, openDetails);
                }

            });

            MessagingCenter.Subscribe<AppViewModel>(this,
                "shouldRefreshPrefilledData", async (args) =>
                {
                    await GetClaimPrefill();
                });

            // Both init messages unsubscribe before acting, so each runs at most once per view
            // model.
            MessagingCenter.Subscribe<object, bool>(this, "InitTransactionScrollView", (sender, arg) =>
            {
                MessagingCenter.Unsubscribe<object, bool>(this, "InitTransactionScrollView");
                TransactionsList.Clear();
                GetAccountDetailsCommand.Execute(null);
            });

            MessagingCenter.Subscribe<object, bool>(this, "InitClaimsScrollView", async (sender, arg) =>
            {
                MessagingCenter.Unsubscribe<object, bool>(this, "InitClaimsScrollView");
                await RefreshClaimStatus();
                await Refresh();
            });

            // CurrentUser and SelectedEmployer are dereferenced directly, so the constructor
            // requires both to be set.
            AppCenter.SetUserId($"EID:{accountService.CurrentUser.SelectedEmployer.EmployeeID}");
        }

        private void RegisterHandlesForInactivity()
        {
            // "ActivateIdle" with true opens one warning popup that runs for
            // AppConfig.WarningTimeBeforeTimeout seconds; false does nothing.
            MessagingCenter.Subscribe<object, bool>(this, "ActivateIdle", async (sender, isTimeoutWarning) =>
            {
                if (isTimeoutWarning)
                {
                    if (_isTimeoutShowing)
                    {
                        return;
                    }

                    _isTimeoutShowing = true;
                    var inactivityTimeout = TimeSpan.FromSeconds(AppConfig.WarningTimeBeforeTimeout);
                    _warningPopUp = new TimeoutWarningPopup(Resources.Strings.SessionTimeout,
                        Resources.Strings.DueToInActivityMessage, inactivityTimeout, async isLogout =>
                        {
                            // A logout answer unsubscribes from further warnings.
                            // Keys.IsRunningIdle lets only one logout sequence start, and both
                            // cancellation sources in Keys are cancelled, disposed and cleared.
                            if (isLogout)
                            {
                                MessagingCenter.Unsubscribe<object, bool>(this, "ActivateIdle");
                                if (!Keys.IsRunningIdle)
                                {
                                    Keys.IsRunningIdle = true;
                                    if (Keys.timerCancellationTokenSource != null)
                                    {
                                        Keys.timerCancellationTokenSource.Cancel();
                                        Keys.timerCancellationTokenSource.Dispose();
                                        Keys.timerCancellationTokenSource = null;
                                    }

                                    if (Keys.actionSheetCancellationTokenSource != null)
                                    {
                                        Keys.actionSheetCancellationTokenSource.Cancel();
                                        Keys.actionSheetCancellationTokenSource.Dispose();
                                        Keys.actionSheetCancellationTokenSource = null;
                                    }

                                    // The loader and the step 1 and step 2 claim drafts are reset
                                    // on the main thread. Logout then runs before the inactivity
                                    // prompt is shown.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        ShowMainLoader = false;
                                        PaymentProcessStep1ViewModel.NewClaim = null;
                                        PaymentProcessStep2ViewModel.ClaimDocsList = null;
                                        await Logout();
                                        await ShowInActivityPrompt();
                                    });
                                    AnalyticsHelper.Track(SystemAction.LoggedOut, CurrentPage, Reason.Inactivity);
                                }
                            }

                            _isTimeoutShowing = false;
                        });
                    await Navigation.CurrentPage.Navigation.PushPopupAsync(_warningPopUp);
                }
            });

            // An "Idle" message with false stops timeout warnings by dropping the "ActivateIdle"
            // subscription.
            MessagingCenter.Subscribe<object, bool>(this, "Idle", (sender, isLoggedIn) =>
            {
                if (isLoggedIn == false)
                {
                    MessagingCenter.Unsubscribe<object, bool>(this, "ActivateIdle");
                }
            });
        }

        private async Task OnReOpenQMETool()
        {
            // Only a confirming answer opens AppConfig.QMEUrl in the external browser.
            var result = await Dialogs.ConfirmAsync(Resources.Strings.YouAreNowLeavingQMEMessage, Resources.Strings.Confirm, Resources.Strings.ImSureLabel, Resources.Strings.NevermindLabel);
            if (result)
            {
                await Xamarin.Essentials.Browser.OpenAsync(AppConfig.QMEUrl, BrowserLaunchMode.External);
            }
        }

        private async Task ShowInActivityPrompt()
        {
            // Android shows the prompt through Page.DisplayAlert; other platforms use the base
            // DisplayAlert with a fresh CancellationTokenSource.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Page.DisplayAlert(null, Resources.Strings.InActivityPrompt,
                    Resources.Strings.Ok);
            }
            else
            {
                await DisplayAlert(null, Resources.Strings.InActivityPrompt, Resources.Strings.Ok,
                    new CancellationTokenSource());
            }
        }

        /// <summary>
        /// GetAccounts must finish before UpdateFivestages, HandleAccountAlert and the carousel
        /// building below, since they all read _accounts.
        /// </summary>
        public override async Task Init()
        {
            await TrackLoginAttempt();

            await GetAccounts();
            CheckNavigationStack();

            UpdateFivestages();

            // HasBankingInformation is only set to true here, for bank details that exist and are
            // not pending deletion; otherwise it keeps its current value.
            var response = await accountService.FetchDirectDepositInformation();
            if (response != null && response.BankAccountInformation != null &&
                response.BankAccountInformation.PendingDelete == false)
            {
                accountService.HasBankingInformation = true;
            }

            // The commuter benefits alert is shown once and then suppressed by the saved
            // DontShowCommuterBenefitsPrompt setting.
            if (accountService.CommuterBenefitsLink != null &&
                !SettingsHelper.GetSettingsBoolean(Keys.DontShowCommuterBenefitsPrompt))
            {
                await DisplayAlert(null, Resources.Strings.CommuterBenefitsLocation, Resources.Strings.Ok,
                    new CancellationTokenSource());
                SettingsHelper.SaveSettings(Keys.DontShowCommuterBenefitsPrompt, true);
            }

            // GetAccounts already ran this command through the SelectedTransactionFilterTab
            // setter; it runs again here whenever CanRun allows.
            if (_accounts != null && _accounts.Any() && GetAccountDetailsCommand.CanRun)
            {
                GetAccountDetailsCommand.Execute(null);
            }

            HandleAccountAlert();

            tempList = new ObservableCollection<Carousel>();
            if (_accounts != null && _accounts.Any())
            {
                IsTransactionListEnabled = true;

                // Three carousel layouts follow. Several accounts with none linked get the qme
                // slide plus a card built inline per account. Several accounts with a linked one
                // get the qme slide plus GenerateCarouselEntryWithAccountInformation cards. A
                // single account gets one card and no qme slide, and BulletLength is left
                // unchanged.
                var hasLinkedAccount = _accounts.Any(x => x.HasLinkedAccount);

                if (_accounts.Count > 1 && !hasLinkedAccount) // Create Dashboard carousal Qme, Individual Accounts
                {
                    tempList.Add(new Carousel
                    {
                        AccountOverviewList = _accounts,
                        InitialView = new HomeAllAccountsView(),
                        DashboardViewModel = this,
                    });

                    foreach (var account in _accounts)
                    {
                        var hasInvestment = account.HasInvestmentBalance;
                        // Amounts are formatted with a fixed en-US culture, so 1234.5 reads
                        // "$1,234.50" on any device; missing nullable amounts below fall back to
                        // "$0.00".
                        var availableBalance = string.Format(new CultureInfo("en-US"), "{0:C}", account.AccountBalance);
                        var investmentBalance = string.Format(new CultureInfo("en-US"), "{0:C}", account.InvestmentBalance);
                        var availableToSpend = account.AvailabletoSpend.HasValue ? account.AvailabletoSpend.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";
                        var cashBalance = account.CashBalance.HasValue ? account.CashBalance.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";
                        var hsa = account.IsHsa();
                        // SetEnrollmentState writes view-model properties that are copied into
                        // this card below, so it must run before the Carousel is built. Investment
                        // enrollment applies only to HSA accounts with the investment feature
                        // flag; every other account is NotApplicable.
                        if (!(featureFlagManager.IsEnabled(Features.Betterment) && account.IsHsa()))
                        {
                            SetEnrollmentState(EnrollmentState.NotApplicable);
                        }
                        else
                        {
                            SetEnrollmentState((EnrollmentState)account.InvestmentStatus);
                            InvestmentAmount =
                                        string.Format(Resources.Strings.InvestmentsAmount,
                                            account.InvestmentBalance ?? 0);
                        }

                        // Each card takes a copy of the shared enrollment and investment values as
                        // they stand after this account's SetEnrollmentState call. Newline
                        // characters in the formatted name are removed.
                        var carouselEntry = new Carousel
                        {
                            InitialView = new HomeViewDetails(),
                            Balance = availableBalance,
                            DashboardViewModel = this,
                            AvailabletoSpend = availableToSpend,
                            HSACash = cashBalance,
                            HasInvestments = hasInvestment,
                            IsHSA = hsa,
                            HasFSA = account.IsFSA(),
                            Name = string.Format(Resources.Strings.AvailableBalance,
                            accountService.CurrentUser.FirstName, $"{account.AccountName} ({account.GetStatusDescription()})")
                            .Replace("\n", ""),
                            Spend = string.Empty,
                            BettermentNotification = BettermentNotification,
                            BettermentLink = BettermentLink,
                            EnrollmentState = EnrollmentState,
                            IsBettermentNotificationVisible = IsBettermentNotificationVisible,
                            IsBettermentAmountVisible = IsBettermentAmountVisible,
                            InvestmentAmount = InvestmentAmount
                        };
                        // Without the investment feature flag, the card also carries the formatted
                        // investment balance text.
                        if (!featureFlagManager.IsEnabled(Features.Betterment))
                        {
                            carouselEntry.Investments = string.Format(Resources.Strings.HomeViewInvestments,
                                            investmentBalance);
                        }

                        tempList.Add(carouselEntry);
                    }

                    // Slide 0 is the qme slide, so BulletLength is one more than the account
                    // count; three accounts give 4.
                    BulletLength = _accounts.Count + 1;
                }
                else if (_accounts.Count > 1) // Create Dashboard carousal Qme, Individual Accounts
                {
                    tempList.Add(new Carousel
                    {
                        AccountOverviewList = _accounts,
                        InitialView = new HomeAllAccountsView(),
                        DashboardViewModel = this,
                    });

                    foreach (var carouselEntry in _accounts.Select(GenerateCarouselEntryWithAccountInformation))
                    {
                        tempList.Add(carouselEntry);
                    }

                    BulletLength = _accounts.Count + 1;
                }
                else // Create Dashboard with the first account
                {
                    var carouselEntry = GenerateCarouselEntryWithAccountInformation(_accounts[0]);
                    tempList.Add(carouselEntry);
                }

                // Clear followed by AddRange replaces HomeList's contents while keeping the same
                // collection instance.
                HomeList.Clear();
                HomeList.AddRange(tempList);

                // GenerateCarouselEntryWithAccountInformation sets it per account; the
                // Transactions tab shows the picked account's, as its setter does.
                HasInvestmentBalance = SelectedTransactionFilterTab.HasInvestmentBalance;
            }
            else // Dashboard with no accounts
            {
                // With no accounts, the transactions tab is disabled and a single empty-account
                // card is shown.
                IsTransactionListEnabled = false;
                tempList.Add(new Carousel
                {
                    InitialView = new HomeEmptyAccount(),
                    Name = Resources.Strings.NoCurrentAccountsAvailable
                });

                HomeList.Clear();
                HomeList.AddRange(tempList);
            }

            UserName = $"{string.Format(Resources.Strings.HiUser, accountService.CurrentUser.FirstName)}";

            // Claim prefill and the first claim list load run concurrently; the marketing and
            // rating popups wait for both.
            await Task.WhenAll(GetClaimPrefill(), GetClaimList());
            await HandleMarketingCampaigns();
            await HandleRatingsPopup();
        }

        /// <summary>
        /// Shows the HSA spending campaign popup when its Id differs from the one stored under
        /// "MarketingCampaignId"; the stored value is not updated here. EmployerSettings and its
        /// MarketingCampaigns must be non-null.
        /// </summary>
        private async Task HandleMarketingCampaigns()
        {
            var storedCampaignId = Preferences.Get("MarketingCampaignId", string.Empty);
            var newCampaign = accountService.EmployerSettings.MarketingCampaigns.FirstOrDefault(p => p.Type == KnownCampaigns.HSA_SPENDING.ToString());
            if (newCampaign != null && newCampaign.Id != storedCampaignId)
            {
                await Navigation.CurrentPage.Navigation.PushPopupAsync(new HsaFsaMarketingPopup(newCampaign.Id));
            }
        }

        /// <summary>
        /// Null-conditional access sends null ids instead of failing when the user or employer is
        /// missing.
        /// </summary>
        private async Task TrackLoginAttempt()
        {
            await accountService.TrackLoginAttempt(new TrackLoginAttemptCommand
            {
                sessionId = accountService?.CurrentUser?.SessionID,
                employeeId = accountService?.CurrentUser?.SelectedEmployer?.EmployeeID,
                DeviceToken = Globals.DeviceUniqueId,
                DeviceType = Globals.DeviceType
            });
        }

        /// <summary>
        /// Scans the stack from its first entry and stops at the first HsidJumpPageViewModel or
        /// TouchIdViewModel, then removes only that entry. Any exception from the removal is
        /// swallowed.
        /// </summary>
        private void CheckNavigationStack()
        {
            var showHsIdNavigation = false;
            var showTouchIdNavigation = false;
            var index = 0;
            foreach (var page in this.Navigation.NavigationStack)
            {
                if (page.GetType() == typeof(HsidJumpPageViewModel))
                {
                    showHsIdNavigation = true;
                    break;
                }

                if (page.GetType() == typeof(TouchIdViewModel))
                {
                    showTouchIdNavigation = true;
                    break;
                }

                index++;
            }

            try
            {
                if (showTouchIdNavigation || showHsIdNavigation)
                {
                    Navigation.Remove(this.Navigation.NavigationStack[index]);
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Show system alert and accounts message.
        /// </summary>
        private void HandleAccountAlert(int position = 0)
        {
            // position indexes _accounts directly, so callers pass an already mapped account
            // index. Account messages show only while the home tab is selected.
            var accounts = _accounts;
            if (accounts != null && accounts.Count > 0)
            {
                if (!string.IsNullOrEmpty(_accounts[position].AccountMessages) && SelectedIndex == 0)
                {
                    CustomAlertMessage = _accounts[position].AccountMessages;
                    CustomAlertIsShown = true;
                }
                else
                {
                    CustomAlertIsShown = false;
                }
            }

            // The system alert is checked last, so it overrides the account message.
            if (!string.IsNullOrEmpty(accountService.CurrentUser?.SelectedEmployer?.SystemAlertMessages))
            {
                CustomAlertMessage = accountService.CurrentUser.SelectedEmployer.SystemAlertMessages;
                CustomAlertIsShown = true;
            }
        }

        /// <summary>
        /// The prefill is replaced only when HandleResponseAsync accepts the response; otherwise
        /// the previous data stays on claimService. The "shouldRefreshPrefilledData" message also
        /// runs this.
        /// </summary>
        private async Task GetClaimPrefill()
        {
            var command = new BaseCommand()
            {
                employeeId = accountService.CurrentUser?.SelectedEmployer?.EmployeeID,
                sessionId = accountService.CurrentUser?.SessionID
            };

            var response = await claimService.ClaimPrefill(command);
            if (await HandleResponseAsync(response))
            {
                claimService.ClaimPrefillData = response;
            }
        }

        /// <summary>
        /// If EmployerSettings --> DisableProfileUpdates is set to True, we'll bypass this check.  
        /// Then, we make a call to the server to retrieve their profile.
        /// If required information is missing and the email is empty, they will be sent to the MyProfile page.
        /// </summary>
        /// <returns></returns>
        public async Task CheckIfProfileComplete()
        {
            // The check runs until a complete profile is found; after that,
            // _hasRequiredProfileInformation short-circuits later calls. EmployerSettings must be
            // non-null.
            if (!accountService.EmployerSettings.DisableProfileUpdates && !_hasRequiredProfileInformation)
            {
                ShowMainLoader = true;
                var command = new BaseCommand()
                {
                    employeeId = accountService?.CurrentUser?.SelectedEmployer?.EmployeeID,
                    sessionId = accountService?.CurrentUser?.SessionID
                };

                var personalInformationDto = await _employeeService.GetProfile(command);
                if (await HandleResponseAsync(personalInformationDto))
                {
                    if (personalInformationDto.NeedsRequiredInformation())
                    {
                        // A profile missing required fields but having an email address counts as
                        // complete. Only a missing email sends the user to MyProfile, and that
                        // push is not awaited.
                        if (string.IsNullOrEmpty(personalInformationDto.EmailAddress))
                        {
                            ShowMainLoader = false;
                            await DisplayAlert(Resources.Strings.MissingInformation, Resources.Strings.ProfileMissingEmailError, Resources.Strings.Ok, new CancellationTokenSource());
                            Navigation.PushAsync<MyProfileViewModel>();
                        }
                        else
                        {
                            _hasRequiredProfileInformation = true;
                        }
                    }
                    else
                    {
                        _hasRequiredProfileInformation = true;
                    }
                }

                ShowMainLoader = false;
            }
        }

        private async Task HandleRatingsPopup()
        {
            // The rating popup appears only when the dashboard was opened after a successful
            // payment and the user has not opted out.
            if (fromPage == PageName.PaymentProcessSuccessful && !SettingsHelper.GetSettingsBoolean("DontShowRatingsPrompt"))
            {
                AnalyticsHelper.Track(PageName.RatingPopup);
                await Navigation.CurrentPage.Navigation.PushPopupAsync(new RatingPopUp(0, RatingResultCallback));
            }
        }

        private async void RatingResultCallback(RatingPopUpResult ratingPopUpResult)
        {
            // Opening the store, giving feedback and declining all save "DontShowRatingsPrompt";
            // simply closing the dialog keeps the prompt eligible next time.
            switch (ratingPopUpResult)
            {
                case RatingPopUpResult.OpenAppStore:
                    SettingsHelper.SaveSettings("DontShowRatingsPrompt", true);
                    Device.OpenUri(new Uri(AppConfig.RatingUrl));
                    break;
                case RatingPopUpResult.OpenFeedback:
                    SettingsHelper.SaveSettings("DontShowRatingsPrompt", true);
                    await Navigation.PushAsync<SubmitFeedbackViewModel>(new Tuple<bool>(false));
                    break;
                case RatingPopUpResult.DontShowAgain:
                    SettingsHelper.SaveSettings("DontShowRatingsPrompt", true);
                    break;
                case RatingPopUpResult.None: // Dialog just closed
                    break;
            }
        }

        /// <summary>
        /// Besides returning the card, this writes shared view-model state: HasInvestmentBalance,
        /// the enrollment values, InvestmentAmount, the HsaAdvance texts, IsHsaodAccount and
        /// HsaodButtonText. The last account processed leaves its values behind. A null account
        /// returns null.
        /// </summary>
        private Carousel GenerateCarouselEntryWithAccountInformation(AccountOverviewDTO accountOverview)
        {
            if (accountOverview == null)
            {
                return null;
            }

            var hasInvestmentBalance = accountOverview.HasInvestmentBalance;
            var accountName = accountOverview.AccountName;

            HasInvestmentBalance = accountOverview.HasInvestmentBalance;
            if (!(featureFlagManager.IsEnabled(Features.Betterment) && accountOverview.IsHsa()))
            {
                SetEnrollmentState(EnrollmentState.NotApplicable);
            }
            else
            {
                SetEnrollmentState((EnrollmentState)accountOverview.InvestmentStatus);
            }
            InvestmentAmount =
                        string.Format(Resources.Strings.InvestmentsAmount, accountOverview.InvestmentBalance ?? 0);

            if (hasInvestmentBalance)
            {
                this.HasInvestmentBalance = false;
                // HasInvestmentBalance is recomputed here. It is true for an unlinked account with
                // an advance balance, or for any account with a non-null InvestmentBalance, and
                // false otherwise.
                if (!accountOverview.HasLinkedAccount && accountOverview.AdvanceAvailableBalance.HasValue)
                {
                    this.HasInvestmentBalance = true;
                }
                else if (accountOverview.InvestmentBalance != null)
                {
                    this.HasInvestmentBalance = true;
                }

                // A missing CashBalance is written back as 0.0 on the account object itself, which
                // is the same list instance the service holds.
                if (!accountOverview.CashBalance.HasValue)
                {
                    accountOverview.CashBalance = 0.0;
                }

                HsaAdvanceAvailable = string.Format(new CultureInfo("en-US"), "{0:C}", accountOverview.CashBalance);
                HsaAdvanceAmountOwed = string.Format(new CultureInfo("en-US"), "{0:C}", accountOverview.InvestmentBalance);

                HsaAdvanceAvailableDescription = Resources.Strings.HSACashAvailable + "," + HsaAdvanceAvailable;
                HsaAdvanceAmountOwedDescription = Resources.Strings.InvestmentBalance + "," + handleTextForADA(HsaAdvanceAmountOwed);

                if (HasInvestmentBalance)
                {
                    if (accountOverview.HasLinkedAccount)
                    {
                        IsHsaodAccount = true;
                    }

                    // The button text is chosen by a case-insensitive exact match of the selected
                    // employer's name against one fixed name.
                    HsaodButtonText = (accountService.CurrentUser.SelectedEmployer.Name.ToLower().Equals("northwind partners")) ? Resources.Strings.ViewHSAPayAdvance : Resources.Strings.ViewHSAOnDemand;
                }
            }

            // Inactive accounts get their status and plan year appended to the local name, which
            // the linked-account card uses.
            if (accountOverview.IsInactive())
            {
                accountName = accountName + " " + accountOverview.AccountStatus + " " + accountOverview.PlanYear + " Plan Year";
            }

            var balance = accountOverview.totalBalance;
            var availableBalance = string.Format(new CultureInfo("en-US"), "{0:C}", balance);
            var investmentBalance = string.Format(new CultureInfo("en-US"), "{0:C}", accountOverview.InvestmentBalance);

            Carousel carouselEntry;
            // Linked accounts with an investment balance get the HSAViewDetails card with advance
            // and cash amounts; every other account gets HomeViewDetails.
            if (accountOverview.HasLinkedAccount && accountOverview.HasInvestmentBalance)
            {
                // Replacing the two-character sequence \n with Environment.NewLine turns escaped
                // line breaks in the resource string into real ones.
                var name = string.Format(Resources.Strings.HsaBalanceIs, accountService.CurrentUser.FirstName, $"{accountName} ({accountOverview.GetStatusDescription()})").Replace(@"\n", Environment.NewLine);
                var hsaAdvance = accountOverview.AdvanceAvailableBalance.HasValue ? accountOverview.AdvanceAvailableBalance.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";
                var hsaCash = accountOverview.CashBalance.HasValue ? accountOverview.CashBalance.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";
                var availableToSpend = accountOverview.AvailabletoSpend.HasValue ? accountOverview.AvailabletoSpend.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";

                var frozen = accountOverview.AccountStatus?.ToLower() == "frozen";
                var isCollections = accountOverview.AccountStatus?.ToLower() == "collections";
                var hsa = accountOverview.IsHsa();

                carouselEntry = new Carousel
                {
                    InitialView = new HSAViewDetails(),
                    Balance = availableBalance,
                    DashboardViewModel = this,
                    HasInvestments = hasInvestmentBalance && !featureFlagManager.IsEnabled(Features.Betterment),
                    IsHSA = hsa,
                    HasHSOAD = !frozen && !isCollections, // Don't allow FROZEN/Collections accounts to view HSA-OD Page
                    HSAAdvance = hsaAdvance,
                    HSACash = hsaCash,
                    AvailabletoSpend = availableToSpend,
                    Name = name,
                    BettermentNotification = BettermentNotification,
                    BettermentLink = BettermentLink,
                    EnrollmentState = EnrollmentState,
                    IsBettermentNotificationVisible = IsBettermentNotificationVisible,
                    IsBettermentAmountVisible = IsBettermentAmountVisible,
                    InvestmentAmount = InvestmentAmount
                };

                // Without the investment feature flag, this card carries the raw formatted
                // balance, while the HomeViewDetails branch wraps it in the HomeViewInvestments
                // text.
                if (!featureFlagManager.IsEnabled(Features.Betterment))
                {
                    carouselEntry.Investments = investmentBalance;
                }
            }
            else
            {
                var name = string.Format(Resources.Strings.HsaBalanceIs, accountService.CurrentUser.FirstName, $"{accountOverview.AccountName} ({accountOverview.GetStatusDescription()})").Replace(@"\n", Environment.NewLine);
                var hsaCash = accountOverview.CashBalance.HasValue ? accountOverview.CashBalance.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";

                var availableToSpend = accountOverview.AvailabletoSpend.HasValue ? accountOverview.AvailabletoSpend.Value.ToString("C", new CultureInfo("en-US")) : "$0.00";
                var hsa = accountOverview.IsHsa();

                carouselEntry = new Carousel
                {
                    InitialView = new HomeViewDetails(),
                    Balance = availableBalance,
                    DashboardViewModel = this,
                    Spend = string.Empty,
                    HasInvestments = hasInvestmentBalance,
                    IsHSA = hsa,
                    HasFSA = accountOverview.IsFSA(),
                    HSACash = hsaCash,
                    AvailabletoSpend = availableToSpend,
                    Name = name,
                    BettermentNotification = BettermentNotification,
                    BettermentLink = BettermentLink,
                    EnrollmentState = EnrollmentState,
                    IsBettermentNotificationVisible = IsBettermentNotificationVisible,
                    IsBettermentAmountVisible = IsBettermentAmountVisible,
                    InvestmentAmount = InvestmentAmount
                };

                if (!featureFlagManager.IsEnabled(Features.Betterment))
                {
                    carouselEntry.Investments = string.Format(Resources.Strings.HomeViewInvestments, investmentBalance);
                }
            }

            return carouselEntry;
        }

        /// <summary>
        /// FullyInvested shows only the amount, InvestedHasOptions shows the amount and a
        /// notification, NotInvested shows only the notification, and any other state hides both.
        /// The notification and link texts change only for the two notification states, so other
        /// states keep the earlier texts while hidden.
        /// </summary>
        private void SetEnrollmentState(EnrollmentState state)
        {
            EnrollmentState = state;
            switch (EnrollmentState)
            {
                case EnrollmentState.FullyInvested:
                    IsBettermentNotificationVisible = false;
                    IsBettermentAmountVisible = true;
                    break;
                case EnrollmentState.InvestedHasOptions:
                    IsBettermentAmountVisible = true;
                    IsBettermentNotificationVisible = true;
                    BettermentNotification = Resources.Strings.EligibleMore;
                    BettermentLink = Resources.Strings.ExploreMore;
                    break;
                case EnrollmentState.NotInvested:
                    IsBettermentAmountVisible = false;
                    IsBettermentNotificationVisible = true;
                    BettermentNotification = Resources.Strings.EligibleStart;
                    BettermentLink = Resources.Strings.LearnMore;
                    break;
                default:
                    IsBettermentAmountVisible = false;
                    IsBettermentNotificationVisible = false;
                    break;
            }
        }

        /// <summary>
        /// A name and height pair; DataHSA exposes a list of them.
        /// </summary>
        public class HSAData
        {
            public string Name { get; set; }
            public double Height { get; set; }
        }

        /// <summary>
        /// An immutable label and value pair set only through the constructor; Data exposes them as
        /// an ObservableCollection.
        /// </summary>
        public class ChartDataPoint
        {
            public ChartDataPoint(string label, double value)
            {
                this.Label = label;
                this.Value = value;
            }

            public string Label { get; }
            public double Value { get; }
        }

        private bool _isTransactionListEnabled;
        private bool _isSearchOnly;
        private bool _isClaimTextEnabled;
        private bool _isChatEnabled;
        private bool _isClaimListEnabled;
        private bool _isAccountTextEnabled;
        /// <summary>
        /// Starts true, unlike the other flags declared here.
        /// </summary>
        private bool _isAccesibleArrowUpImage = true;

        public bool IsTransactionListEnabled
        {
            get => _isTransactionListEnabled;
            set => SetProperty(ref _isTransactionListEnabled, value);
        }

        public bool IsSearchOnly
        {
            get => _isSearchOnly;
            set => SetProperty(ref _isSearchOnly, value);
        }

        public bool IsClaimTextEnabled
        {
            get => _isClaimTextEnabled;
            set => SetProperty(ref _isClaimTextEnabled, value);
        }

        public bool IsChatEnabled
        {
            get => _isChatEnabled;
            set => SetProperty(ref _isChatEnabled, value);
        }

        public bool IsClaimListEnabled
        {
            get => _isClaimListEnabled;
            set => SetProperty(ref _isClaimListEnabled, value);
        }

        public bool IsAccountTextEnabled
        {
            get => _isAccountTextEnabled;
            set => SetProperty(ref _isAccountTextEnabled, value);
        }

        private string _userName;

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        private bool _hasInvestmentBalance;

        public bool HasInvestmentBalance
        {
            get => _hasInvestmentBalance;
            set => SetProperty(ref _hasInvestmentBalance, value);
        }

        private string _amountPlanYear;

        public string AmountPlanYear
        {
            get => _amountPlanYear;
            set => SetProperty(ref _amountPlanYear, value);
        }

        private string _hsaAdvanceAvailable;

        public string HsaAdvanceAvailable
        {
            get => _hsaAdvanceAvailable;
            set => SetProperty(ref _hsaAdvanceAvailable, value);
        }

        private string _hsaAdvanceAvailableDescription;

        public string HsaAdvanceAvailableDescription
        {
            get => _hsaAdvanceAvailableDescription;
            set => SetProperty(ref _hsaAdvanceAvailableDescription, value);
        }

        private string _hsaAdvanceAmountOwed;

        public string HsaAdvanceAmountOwed
        {
            get => _hsaAdvanceAmountOwed;
            set => SetProperty(ref _hsaAdvanceAmountOwed, value);
        }

        private string _hsaAdvanceAmountOwedDescription;

        public string HsaAdvanceAmountOwedDescription
        {
            get => _hsaAdvanceAmountOwedDescription;
            set => SetProperty(ref _hsaAdvanceAmountOwedDescription, value);
        }

        private bool _isHsaodAccount;

        public bool IsHsaodAccount
        {
            get => _isHsaodAccount;
            set => SetProperty(ref _isHsaodAccount, value);
        }

        private string _hsaAdvanceStatus;

        public string HsaAdvanceStatus
        {
            get => _hsaAdvanceStatus;
            set => SetProperty(ref _hsaAdvanceStatus, value);
        }

        private string _hsaodButtonText;

        public string HsaodButtonText
        {
            get => _hsaodButtonText;
            set => SetProperty(ref _hsaodButtonText, value);
        }

        /// <summary>
        /// Caches a successful check for CheckIfProfileComplete; setting the public property to
        /// true also skips that check.
        /// </summary>
        private bool _hasRequiredProfileInformation = false;

        public bool HasRequiredProfileInformation
        {
            get => _hasRequiredProfileInformation;
            set => SetProperty(ref _hasRequiredProfileInformation, value);
        }

        private bool _showStages = false;

        public bool ShowStages
        {
            get => _showStages;
            set => SetProperty(ref _showStages, value);
        }

        private int? _stageNum;

        public int? StageNum
        {
            get => _stageNum;
            set => SetProperty(ref _stageNum, value);
        }

        private int? _stagePhase;

        public int? StagePhase
        {
            get => _stagePhase;
            set => SetProperty(ref _stagePhase, value);
        }

        private string _bettermentNotification;

        public string BettermentNotification
        {
            get => _bettermentNotification;
            set => SetProperty(ref _bettermentNotification, value);
        }

        private string _bettermentLink;

        public string BettermentLink
        {
            get => _bettermentLink;
            set => SetProperty(ref _bettermentLink, value);
        }

        private EnrollmentState _enrollmentState;

        public EnrollmentState EnrollmentState
        {
            get => _enrollmentState;
            set => SetProperty(ref _enrollmentState, value);
        }

        private bool _isBettermentNotificationVisible;
        public bool IsBettermentNotificationVisible
        {
            get => _isBettermentNotificationVisible;
            set => SetProperty(ref _isBettermentNotificationVisible, value);
        }

        private bool _isBettermentAmountVisible;
        public bool IsBettermentAmountVisible
        {
            get => _isBettermentAmountVisible;
            set => SetProperty(ref _isBettermentAmountVisible, value);
        }

        private string _investmentAmount;

        public string InvestmentAmount
        {
            get => _investmentAmount;
            set => SetProperty(ref _investmentAmount, value);
        }

        private async Task GoToChat()
        {
            ChatCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Chat, PageName);
            await Navigation.PushAsync<ChatViewModel>();
            AnalyticsHelper.Track(PageName.Chat, PageName);
            ChatCommand.CanRun = true;
        }

        /// <summary>
        /// The tapped stage summary is passed to StagesViewModel in a one-element tuple.
        /// </summary>
        private async Task GoToStages(InvestmentStageSummary stage)
        {
            FiveStageCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Stages, PageName);
            await Navigation.PushAsync<StagesViewModel>(new Tuple<InvestmentStageSummary>(stage));
            AnalyticsHelper.Track(PageName.Stages, PageName);
            FiveStageCommand.CanRun = true;
        }

        /// <summary>
        /// Get accounts which are visible and display them.
        /// </summary>
        /// <returns></returns>
        public async Task GetAccounts()
        {
            try
            {
                // FetchAccounts is called with true. The accounts are sorted by AccountStatus, and
                // the same list instance goes to the service, _accounts and AccountNames.
                var accounts = await accountService.FetchAccounts(true);

                // IsAccountTextEnabled ends true only when the fetch returns null or an empty
                // list.
                IsAccountTextEnabled = true;
                if (accounts != null && accounts.Count > 0)
                {
                    accounts = accounts.OrderBy(p => p.AccountStatus).ToList();
                    accountService.AccountOverviewList = accounts;
                    _accounts = accounts;
                    AccountNames = accounts;
                    IsAccountTextEnabled = false;
                    // IsSearchOnly holds only when there is exactly one account and it is linked.
                    IsSearchOnly = _accounts.Any(p => p.HasLinkedAccount) && !(_accounts.Count > 1);
                    // Assigning the tab runs its setter, which clears and reloads the transactions
                    // for the first account.
                    SelectedTransactionFilterTab = accounts.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                // A failure is logged and leaves _accounts as it was, so Init continues with null
                // or the earlier accounts.
                LogFactory.Get(this).Error(e);
            }
        }

        /// <summary>
        /// A yes answer opens AppConfig.TaxUrl; the first login is recorded whatever the answer.
        /// </summary>
        private async Task TaxPopUpCallback(bool answer)
        {
            if (answer)
            {
                var uri = new Uri(AppConfig.TaxUrl);
                await Xamarin.Essentials.Browser.OpenAsync(uri);
            }

            AppHelper.SaveFirstLogIn();
        }
    }
}
