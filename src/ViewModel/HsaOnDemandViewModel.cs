/*
 * Shows the health savings account advance summary and a paged, infinitely scrolling list of its
 * transactions. Init picks the first account overview that has a linked account and formats its
 * balance, amount owed and status for display and for screen readers. It then builds an
 * InfiniteScrollCollection whose OnLoadMore fetches pages of 25 from the account service. The
 * first page is loaded at once, and the collection is shared with the base class and the account
 * service. A "loadHDOList" message can replace the list at any time until the page is popped.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Extended;
using EvroRa.DTO;
using EvroRa.Analytics;
using EvroRa.Services;
using System.Threading.Tasks;
using EvroRa.Models;
using EvroRa.Commands;
using EvroRa.Resources;
using System.Globalization;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class HsaOnDemandViewModel : TransactionSearchViewModel
    {
        public bool CanFetch { get => _canFetch; set => SetProperty(ref _canFetch, value); }
        /// <summary>
        /// Page size sent to the service; it is also used to derive the next page number from the
        /// item count.
        /// </summary>
        private const int TransactionsListPageSize = 25;
        private bool _canFetch = true;
        /// <summary>
        /// -1 means the service has not yet reported a total.
        /// </summary>
        private long TotalNumberOfTransactions { get; set; } = -1;
        public bool IsLoaded { get => _isLoaded; set => SetProperty(ref _isLoaded, value); }
        private bool _isLoaded = true;

        private string _accountName;
        public string AccountName { get => _accountName; set => SetProperty(ref _accountName, value); }

        private string _amountPlanYear;
        public string AmountPlanYear { get => _amountPlanYear; set => SetProperty(ref _amountPlanYear, value); }

        private InfiniteScrollCollection<Transaction> _hsoadList;
        public InfiniteScrollCollection<Transaction> HSOADList { get => _hsoadList; set => SetProperty(ref _hsoadList, value); }

        private string _availableBalance;
        public string AvailableBalance { get => _availableBalance; set => SetProperty(ref _availableBalance, value); }

        private string _availableBalanceDescription;
        public string AvailableBalanceDescription { get => _availableBalanceDescription; set => SetProperty(ref _availableBalanceDescription, value); }

        private string _amountOwned;
                
        public string AmountOwned { get => _amountOwned; set => SetProperty(ref _amountOwned, value); }

        private string _amountOwnedDescription;
        public string AmountOwnedDescription { get => _amountOwnedDescription; set => SetProperty(ref _amountOwnedDescription, value); }

        private string _advanceStatus;
        public string AdvanceStatus { get => _advanceStatus; set => SetProperty(ref _advanceStatus, value); }

        private string _advanceStatusDescription;
        public string AdvanceStatusDescription { get => _advanceStatusDescription; set => SetProperty(ref _advanceStatusDescription, value); }

        protected override PageName PageName => PageName.HealthSavingsAccountOnDemand;
        private readonly IAccountService accountService;
                
        public HsaOnDemandViewModel(IAccountService accountService) : base(accountService)
        {
            this.accountService = accountService;
            // The subscription lives until OnPop removes it; any sender can replace HSOADList
            // through it.
            MessagingCenter.Subscribe<Object, InfiniteScrollCollection<Transaction>>(this, "loadHDOList", (arg1, arg2) =>
            {
                HSOADList = arg2;
            });
        }
        /// <summary>
        /// Removes the subscription made in the constructor, so a popped page no longer receives
        /// list updates.
        /// </summary>
        public override void OnPop(bool modal)
        {
            base.OnPop(modal);
            MessagingCenter.Unsubscribe<Object, InfiniteScrollCollection<Transaction>>(this, "loadHDOList");
        }
        public override async Task Init()
        {
            // A null overview list is treated as empty. That leaves the summary fields unset and
            // makes every load stop with no rows.
            var accountOverviews = accountService.AccountOverviewList ?? new List<AccountOverviewDTO>();

            AccountOverviewDTO accountOverview = null;
            foreach (var overview in accountOverviews)
            {
                if (overview.HasLinkedAccount)
                {
                    accountOverview = overview;
                    break;
                }
            }
            if (accountOverview != null)
            {
                // AVAILABLE BALANCE
                var availableBalance = string.Format(new CultureInfo("en-US"), "{0:C}", accountOverview.AdvanceAvailableBalance);

                // Both amounts are formatted as en-US currency regardless of device culture; for
                // example, 1234.5 becomes "$1,234.50".
                var amountOwed = string.Format(new CultureInfo("en-US"), "{0:C}", accountOverview.AmountOwed);

                // ACCOUNT NAME
                AccountName = accountOverview.LinkedAccountName;

                // PLAN YEAR
                AmountPlanYear = accountOverview.PlanYear;

                AvailableBalance = availableBalance;
                AmountOwned = amountOwed;
                AdvanceStatus = accountOverview.AccountStatus;

                // ACCESIBILITY DESCRYPTION
                AvailableBalanceDescription = Strings.AvailableHSA + "," + AvailableBalance;
                // Each description joins a label and its value with a comma, such as the amount
                // label, a comma, then "$1,234.50", giving screen readers one string.
                AmountOwnedDescription = Strings.AmountOwned + "," + AmountOwned;
                AdvanceStatusDescription = Strings.Status + "," + AdvanceStatus;
            }

            #region FETCH TANSACTIONS FOR NEXT PAGE
            HSOADList = new InfiniteScrollCollection<Transaction>()
            {
                OnLoadMore = async () =>
                {
                    var transactions = new List<Transaction>();

                    // Stops once the known total equals the number of items already held. Jumping
                    // to Stop with an empty list also turns CanFetch off.
                    if (TotalNumberOfTransactions != -1 && TotalNumberOfTransactions == HSOADList?.Count)
                        goto Stop;
                    if (accountOverview == null)
                        goto Stop;

                    // Integer division gives the number of pages already loaded, and the request
                    // asks for the next one. With 50 items, page is 2 and Page 3 is requested.
                    var page = HSOADList.Count / TransactionsListPageSize;

                    #region FETCH TRANSACTIONS
                    // Init Command
                    FetchTransactionsHistoryCommand fetchTransactionsCommand = new FetchTransactionsHistoryCommand()
                    {
                        employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
                        sessionId = accountService.CurrentUser.SessionID,
                        SavingsAccountId = accountOverview.LinkedAccountId,
                        Page = page + 1,
                        PageSize = TransactionsListPageSize
                    };

                    var transactionsHistory = await accountService.FetchTransactionsHistory(fetchTransactionsCommand);

                    #region ASSIGN TOTAL NUMBER OF TRANSACTIONS
                    // A null response leaves the list empty, so the Stop block turns CanFetch off.
                    if (transactionsHistory != null)
                    {
                        TotalNumberOfTransactions = transactionsHistory.totalCount;
                        transactions = transactionsHistory.transactions;
                    }
                    #endregion

                Stop:
                    if (transactions.Count == 0)
                    {
                        CanFetch = false;
                    }
                    #endregion

                    return transactions;
                },
                OnCanLoadMore = () => !IsLoaded && (CanFetch || TotalNumberOfTransactions == -1 || HSOADList.Count < TotalNumberOfTransactions),
                OnAfterLoadMore = () =>
                {
                    // IsLoaded starts true and this class only ever sets it to true, so
                    // OnCanLoadMore allows further loads only while IsLoaded has been set false.
                    // When the held count reaches the total, CanFetch turns off.
                    IsLoaded = true;
                    // Ending scroll
                    if (HSOADList.Count == TotalNumberOfTransactions)
                    {
                        CanFetch = false;
                    }
                }
            };
            #endregion

            // Loads the first page before the collection is shared, so FullTransactionsList and
            // the service see the initial rows.
            await HSOADList?.LoadMoreAsync();
            FullTransactionsList = HSOADList;
            accountService.TransactionsList = HSOADList;
        }
    }
}
