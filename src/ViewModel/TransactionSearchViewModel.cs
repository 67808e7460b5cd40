/*
 * Drives the transaction search page. It loads transactions from IAccountService in pages of 25,
 * appends each page to FullTransactionsList, and reloads when the filter page sends
 * "UpdateFilters". Init selects all accounts, clears the list and fetches the first page; LoadMore
 * and NewSearch fetch again, and GoToFilters pushes TransactionFilterViewModel with the current
 * filter values. GetFilteredList increments CurrentPage before each request, so any caller that
 * resets CurrentPage to 0 starts again from page 1. The subscription made in the constructor is
 * removed in OnPop.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using System.Threading;
using EvroRa.Helpers;

namespace EvroRa.ViewModel
{
	public class TransactionSearchViewModel : BaseSearchViewModel
	{
		public List<AccountOverviewDTO> accounts;

		string accountLabel;
		public string AccountLabel{
			get{ return accountLabel; }
			set {
				SetProperty (ref accountLabel, value);
			}
		}

		InfiniteScrollCollection<Transaction> fullTransactionsList;
		public InfiniteScrollCollection<Transaction> FullTransactionsList
		{
			get { return fullTransactionsList; }
			set
			{
				SetProperty(ref fullTransactionsList, value);
			}
		}

		InfiniteScrollCollection<Transaction> transactionsList;
		public InfiniteScrollCollection<Transaction> TransactionsList
		{
			get { return transactionsList; }
			set
			{
				SetProperty(ref transactionsList, value);
			}
		}

		int selectedTransactionFilterIndex;
		public int SelectedTransactionFilterIndex
		{
			get { return selectedTransactionFilterIndex; }
			set
			{
				SetProperty(ref selectedTransactionFilterIndex, value);
				TransactionsList = transactionsList;
			}
		}


		AccountsDetailsDTO selectedTransactionInformation;
		public AccountsDetailsDTO SelectedTransactionInformation
		{
			get { return selectedTransactionInformation; }
			set
			{
				SetProperty(ref selectedTransactionInformation, value);
			}
		}

		bool isAccountTextEnabled;
		public bool IsAccountTextEnabled
		{
			get { return isAccountTextEnabled; }
			set
			{
				SetProperty(ref isAccountTextEnabled, value);
			}
		}

		string account;
		public string Account
		{
			get { return account; }
			set
			{
				SetProperty(ref account, value);
			}

		}

		string transactionType;
		public string TransactionType
		{
			get { return transactionType; }
			set
			{
				SetProperty(ref transactionType, value);
			}

		}

		string transactionStatus;
		public string TransactionStatus
		{
			get { return transactionStatus; }
			set
			{
				SetProperty(ref transactionStatus, value);
			}

		}

		DateTime customDate;

		public RelayCommand LoadMoreTransactionsCommand { get; private set; }
		public RelayCommand NewSearchCommand { get; private set; }
		public RelayCommand GoToFiltersCommand { get; private set; }
		private readonly IAccountService accountService;

		protected override PageName PageName => PageName.TransactionSearch;

		public TransactionSearchViewModel(IAccountService accountService)
		{
			this.accountService = accountService;

			LoadMoreTransactionsCommand = new RelayCommand(LoadMore);
			NewSearchCommand = new RelayCommand(async () => { await NewSearch(); });
			GoToFiltersCommand = new RelayCommand(async () => { await GoToFilters(); });

			// The "Idle" message is sent only while the stored setting is false. Saving the
			// setting right after keeps later constructions from sending it again.
			if (!SettingsHelper.GetSettingsBoolean("Idle"))
			{
				MessagingCenter.Send<object, bool>(this, "Idle", true);
				SettingsHelper.SaveSettings("Idle", true);
			}

			// The handler resets CurrentPage to 0 and replaces FullTransactionsList, so the fetch
			// below starts at page 1 on an empty list whatever the value of IsNewSearch. When
			// Account is empty, AccountLabel keeps its previous text.
			MessagingCenter.Subscribe<object, TransactionFilter>(this, "UpdateFilters", (sender, filter) =>
			{
				CurrentPage = 0;
				Account = filter.Account;
				Sort = filter.Sort;
				StartDate = filter.StartDate;
				EndDate = filter.EndDate;
				TransactionType = filter.TransactionType;
				TransactionStatus = filter.TransactionStatus;
				CustomDateSelected = filter.CustomDateSelected;
				Search = filter.SearchPhrase;
				FullTransactionsList = new InfiniteScrollCollection<Transaction>();
				// The label defaults to the all-accounts text and is replaced by the account's
				// name when its id matches.
				if (!string.IsNullOrEmpty(Account) )
				{
					AccountLabel = EvroRa.Resources.Strings.AllAccountTransactionFilterButtonText;
					// A null account list is treated as empty. With no match, the all-accounts
					// text remains; if ids repeat, the last match sets the label.
					List<AccountOverviewDTO> accList = accountService.AccountOverviewList ?? new List<AccountOverviewDTO>();
					foreach (var acc in accList){
						if (acc.Id.Equals(Account)){
							AccountLabel = acc.AccountName;
						}
					}
				}
				GetFilteredList();
			});
		}

		private void LoadMore()
		{
			if (IsListEnabled)
			{
				// GetFilteredList moves on to the next page.
				IsLoaded = false;
				// Clearing IsNewSearch keeps FullTransactionsList, so the next page is appended to
				// it rather than replacing it.
				IsNewSearch = false;
				GetFilteredList();
			}
		}

		/// <summary>
		/// Setting IsNewSearch makes GetFilteredList clear FullTransactionsList before it fetches
		/// page 1.
		/// </summary>
		private async Task NewSearch()
		{
			CurrentPage = 0;
			IsNewSearch = true;

			GetFilteredList();
		}

		/// <summary>
		/// The command is re-enabled only after the push and the analytics call, so repeated taps
		/// are ignored while navigation is in progress.
		/// </summary>
		private async Task GoToFilters()
		{
			//Prevent Spam clicking
			GoToFiltersCommand.CanRun = false;

			if (string.IsNullOrEmpty(Search))
			{
				Search = "";
			}

			if (string.IsNullOrEmpty(Account))
			{
				Account = "";
			}
			if (string.IsNullOrEmpty(Sort))
			{
				Sort = "";
			}
			if (string.IsNullOrEmpty(TransactionType))
			{
				TransactionType = "";
			}
			if (string.IsNullOrEmpty(TransactionStatus))
			{
				TransactionStatus = "";
			}

			await Navigation.PushAsync<TransactionFilterViewModel>(new { Account, Sort, StartDate, EndDate, TransactionType, TransactionStatus, CustomDateSelected, Search});
			AnalyticsHelper.Track(EvroRa.Analytics.PageName.TransactionFilter, PageName);
			GoToFiltersCommand.CanRun = true;
		}

		protected override async void GetFilteredList()
		{
			// For example, after Init has set CurrentPage to 0, this request asks for page 1, and
			// a following LoadMore asks for page 2.
			CurrentPage++;

			ShowMainLoader = true;

			//Clear data

			if (IsNewSearch)
			{
				FullTransactionsList = new InfiniteScrollCollection<Transaction>();
			}

			var advancedFilter = new TransactionAdvancedFilter
			{
				SortOrder = DetermineSortOrder(),
				StartDate = DetermineStartDate(),
				EndDate = DetermineEndDate(),
				TransactionStatus = DetermineTransactionStatus(),
				TransactionType = DetermineTransactionType(),
				SearchPhrase = DetermineSearchPhrase()
			};

			// A specific account id goes in SavingsAccountId, the all-accounts text goes in
			// Filter, and the all-active text goes in neither.
			var request = new FetchPaginatedTransactionListCommand
			{
				employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID,
				sessionId = accountService.CurrentUser.SessionID,
				Page = CurrentPage,
				PageSize = 25,
				SavingsAccountId = DetermineSavingsAccount(),
				Filter = DetermineMultipleAccounts(),
				AdvancedFilter = advancedFilter
			};

			var response = await accountService.FetchPaginatedTransactionList(request);
			// The loader is hidden as soon as any response returns, including a null one. A null
			// response leaves the lists and flags unchanged.
			ShowMainLoader = false;

			if (response != null)
			{
				if (response.IsSuccessful)
				{
					HandleTransactionListSuccess(response);
				}
				else
				{
					HandleTransactionListFail(response);
				}
			}
		}

		/// <summary>
		/// A WebSuccessFail code of "A000" shows the no-results text; any other code shows the
		/// generic web-service failure text.
		/// </summary>
		private async void HandleTransactionListFail(PaginatedTransactionListDTO response)
		{
			if (response.WebSuccessFail.Equals("A000"))
			{
				await DisplayAlert(null, Strings.SuccessNoResultsPopupText, Strings.Ok, new CancellationTokenSource());
			}
			else
			{
				await DisplayAlert(null, Strings.FailedWebServicePopupText, Strings.Ok, new CancellationTokenSource());
			}
		}
		/// <summary>
		/// TransactionsList holds only the latest page, while FullTransactionsList accumulates
		/// every page since the last reset. CanFetch turns false once the accumulated count equals
		/// TotalCount. For example, with a TotalCount of 60, pages of 25, 25 and 10 bring the total
		/// to 60 after the third page, which stops further fetching. An empty page shows the list
		/// text instead.
		/// </summary>
		private void HandleTransactionListSuccess(PaginatedTransactionListDTO response)
		{
			TotalNumberOfItems = response.TotalCount;

			TransactionsList = new InfiniteScrollCollection<Transaction>(response.AccountDetailHistory);
			
			if (TransactionsList.Count > 0)
			{
				IsListEnabled = true;
				IsListTextEnabled = false;
				foreach (var transaction in TransactionsList)
				{
					FullTransactionsList.Add(transaction);
				}
			}
			else
			{
				IsListTextEnabled = true;
				IsListEnabled = true;
			}

			if (FullTransactionsList.Count == TotalNumberOfItems)
			{
				CanFetch = false;
			}
			else
			{
				CanFetch = true;
			}
		}

		/// <summary>
		/// Both null and empty values come out as null.
		/// </summary>
		private String DetermineTransactionType()
		{
			string type;
			if (!string.IsNullOrEmpty(TransactionType))
			{
				type = TransactionType;
			}
			else
			{
				type = null;
			}

			return type;
		}

		/// <summary>
		/// Both null and empty values come out as null.
		/// </summary>
		private String DetermineTransactionStatus()
		{
			string status;
			if (!string.IsNullOrEmpty(TransactionStatus))
			{
				status = TransactionStatus;
			}
			else
			{
				status = null;
			}

			return status;
		}

		/// <summary>
		/// Returns Account only when it holds an actual account id: non-empty and equal to neither
		/// the all-accounts text nor the all-active text.
		/// </summary>
		private String DetermineSavingsAccount()
		{
			string savingsAccount;
			if (!string.IsNullOrEmpty(Account) &&
				!Account.Equals(Strings.AllAccountTransactionFilterButtonText) &&
				!Account.Equals(Strings.AllActiveTransactionFilterButtonText))
			{
				savingsAccount = Account;
			}
			else
			{
				savingsAccount = null;
			}
			return savingsAccount;
		}
		/// <summary>
		/// Returns the all-accounts text only when that option is selected; any other value,
		/// including the all-active text, gives null.
		/// </summary>
		private String DetermineMultipleAccounts()
		{
			string multipleAccounts;
			if (!string.IsNullOrEmpty(Account) && Account.Equals(Strings.AllAccountTransactionFilterButtonText))
			{
				multipleAccounts = Account;
			}
			else
			{
				multipleAccounts = null;
			}
			return multipleAccounts;
		}

		/// <summary>
		/// Resetting CurrentPage and replacing FullTransactionsList before the fetch starts Init on
		/// page 1 with an empty list, without relying on IsNewSearch.
		/// </summary>
		public override async Task Init()
		{
			await base.Init();
			CurrentPage = 0;
			Account = Strings.AllAccountTransactionFilterButtonText;
			AccountLabel = Strings.AllAccountTransactionFilterButtonText;
			FullTransactionsList = new InfiniteScrollCollection<Transaction>();

			// Fetch transactions
			GetFilteredList();
		}

		public override void OnPop(bool modal)
		{
			base.OnPop(modal);

			// After the pop, this instance no longer receives "UpdateFilters" messages or
			// refetches for them.
			MessagingCenter.Unsubscribe<object, TransactionFilter>(this, "UpdateFilters");
		}
	}

}
