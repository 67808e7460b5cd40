/*
 * Edits the filter used by the transaction search page. The constructor uses FilterExtension to
 * turn the incoming filter strings and start date into picker indices, and it builds the account
 * picker list; Init then selects the account whose id matches. ApplyFilter reverses the mapping
 * through ChangeFilterValue, sends the resulting TransactionFilter as the "UpdateFilters" message
 * and pops the page. CancelFilter pops without sending anything. The indices held here mean
 * something only through the FilterExtension conversions in both directions.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Models;
using EvroRa.Services;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
	public class TransactionFilterViewModel : BaseFilterViewModel
	{
		/// <summary>
		/// The first entry is the all-accounts option, whose id equals its display text. The other
		/// entries follow AccountOverviewList order and use each account's Id.
		/// </summary>
		public ObservableCollection<AccountPickListDTO> PickerChoices { get; set; }

		AccountPickListDTO selectedAccount;
		public AccountPickListDTO SelectedAccount
		{
			get { return selectedAccount; }
			set
			{
				SetProperty(ref selectedAccount, value);
			}

		}

		string selectedAccountId;
		public string SelectedAccountId
		{
			get { return selectedAccountId; }
			set
			{
				SetProperty(ref selectedAccountId, value);
			}

		}

		int selectedAccountIndex;
		public int SelectedAccountIndex
		{
			get { return selectedAccountIndex; }
			set
			{
				SetProperty(ref selectedAccountIndex, value);
			}

		}
		int selectedIndexSort;
		public int SelectedIndexSort
		{
			get { return selectedIndexSort; }
			set
			{
				SetProperty(ref selectedIndexSort, value);
			}

		}

		bool accesibilitySetFocusFromDate;
		public bool AccesibilitySetFocusFromDate
		{
			get { return accesibilitySetFocusFromDate; }
			set
			{
				SetProperty(ref accesibilitySetFocusFromDate, value);
			}

		}

		bool accesibilitySetFocusToDate;
		public bool AccesibilitySetFocusToDate
		{
			get { return accesibilitySetFocusToDate; }
			set
			{
				SetProperty(ref accesibilitySetFocusToDate, value);
			}

		}

		int selectedIndexFrom;
		public int SelectedIndexFrom
		{
			get { return selectedIndexFrom; }
			set
			{
				SetProperty(ref selectedIndexFrom, value);
				// Indices 6 and 7 run the from-date and to-date picker commands and return,
				// leaving CustomDateSelected unchanged. Any other index clears it. The null checks
				// let the setter run while those commands are unset.
				if (selectedIndexFrom == 6)
				{
					if (ShowFromDatePickerCommand != null)
					{
						ShowFromDatePickerCommand.Execute(null);
					}
					return;
				}
				else if (selectedIndexFrom == 7)
				{
					if (ShowToDatePickerCommand != null)
					{
						ShowToDatePickerCommand.Execute(null);
					}
					return;
				}
				else
				{
					CustomDateSelected = false;
				}
			}
		}

		int selectedIndexAccount;
		public int SelectedIndexAccount
		{
			get { return selectedIndexAccount; }
			set
			{
				SetProperty(ref selectedIndexAccount, value);
			}

		}

		int selectedIndexShow;
		public int SelectedIndexShow
		{
			get { return selectedIndexShow; }
			set
			{
				SetProperty(ref selectedIndexShow, value);
			}

		}

		int selectedIndexShow2;
		public int SelectedIndexShow2
		{
			get { return selectedIndexShow2; }
			set
			{
				SetProperty(ref selectedIndexShow2, value);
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

		private readonly IAccountService accountService;

		public RelayCommand ApplyFilterCommand { get; private set; }
		public RelayCommand CancelFilterCommand { get; private set; }

		protected override PageName PageName
		{
			get { return PageName.TransactionFilter; }
		}

		/// <summary>
		/// SelectedAccount must be non-null before this runs, because its AccountId is read
		/// directly. It is set in Init when SelectedAccountId matches a choice, or by the page's
		/// binding.
		/// </summary>
		public void ChangeFilterValue()
		{
			Account = FilterExtension.GetFilterValueFromString(Enums.AdvancedFilterType.Account, SelectedAccount.AccountId);
			Sort = FilterExtension.GetFilterValueFromInt(Enums.AdvancedFilterType.TransactionSort, SelectedIndexSort);
			TransactionType = FilterExtension.GetFilterValueFromInt(Enums.AdvancedFilterType.TransactionType, SelectedIndexShow);
			TransactionStatus = FilterExtension.GetFilterValueFromInt(Enums.AdvancedFilterType.TransactionStatus, SelectedIndexShow2);

			// Item1 of the returned pair becomes the start date and Item2 becomes the end date,
			// both looked up from the date-range index.
			var dateValues = FilterExtension.GetFilterDateRangeFromInt(Enums.AdvancedFilterType.DateRange, SelectedIndexFrom);
			StartDate = dateValues.Item1;
			EndDate = dateValues.Item2;
		}

		/// <summary>
		/// TransactionSearchViewModel subscribes to "UpdateFilters". When it receives the message,
		/// it resets to page 0, clears its list and refetches with these values. The message is
		/// sent before the pop, so the search page has the new filter by the time it is shown
		/// again.
		/// </summary>
		protected async void ApplyFilter()
		{
			//Prevent Spam clicking
			ApplyFilterCommand.CanRun = false;

			//Analytics
			AnalyticsHelper.Track(UserTapped.ApplyFilter, PageName);

			ChangeFilterValue();

			var transactionFilter = new TransactionFilter
			{
				SearchPhrase = SearchPhrase,
				Account = Account,
				Sort = Sort,
				TransactionType = TransactionType,
				TransactionStatus = TransactionStatus,
				StartDate = StartDate,
				EndDate = EndDate,
				CustomDateSelected = CustomDateSelected
			};
			MessagingCenter.Send<object, TransactionFilter>(this, "UpdateFilters", transactionFilter);

			await Navigation.PopAsync();
			ApplyFilterCommand.CanRun = true;
		}

		/// <summary>
		/// Pops without sending "UpdateFilters", so the search page keeps the filter it already
		/// had.
		/// </summary>
		protected async void CancelFilter()
		{
			//Prevent Spam clicking
			CancelCommand.CanRun = false;

			//Analytics
			AnalyticsHelper.Track(UserTapped.ApplyFilter, PageName);

			await Navigation.PopAsync();

			CancelCommand.CanRun = true;
		}

		/// <summary>
		/// Each incoming filter string is converted to the index its picker uses; for example, the
		/// sort string becomes SelectedIndexSort through GetIntValueFromString.
		/// </summary>
		public TransactionFilterViewModel(IAccountService accountService,
											string account,
											string sort,
											DateTime startDate,
											DateTime endDate,
											string transactionType,
											string transactionStatus,
											bool customDateSelected,
											string searchPhrase)
		{
			this.accountService = accountService;

			ApplyFilterCommand = new RelayCommand(ApplyFilter);
			CancelFilterCommand = new RelayCommand(CancelFilter);

			SelectedAccountId = FilterExtension.GetFilterValueFromString(Enums.AdvancedFilterType.Account, account);
			SearchPhrase = FilterExtension.GetFilterValueFromString(Enums.AdvancedFilterType.SearchPhrase, searchPhrase);
			SelectedIndexSort = FilterExtension.GetIntValueFromString(Enums.AdvancedFilterType.TransactionSort, sort);
			SelectedIndexShow = FilterExtension.GetIntValueFromString(Enums.AdvancedFilterType.TransactionType, transactionType);
			SelectedIndexShow2 = FilterExtension.GetIntValueFromString(Enums.AdvancedFilterType.TransactionStatus, transactionStatus);
			// This assignment runs the SelectedIndexFrom setter, so a resulting index of 6 or 7
			// would run a picker command here.
			SelectedIndexFrom = FilterExtension.GetFilterIndexFromDate(Enums.AdvancedFilterType.DateRange, startDate);

			if (customDateSelected)
			{
				// Index 8 is assigned only for a custom date and is outside the 6 and 7 that open
				// the pickers, so setting it does not open either picker. It clears
				// CustomDateSelected, which is set after it.
				SelectedIndexFrom = 8;
				CustomDateSelected = true;
				// The user dates carry the custom range forward, so the date pickers reopen on the
				// range chosen earlier.
				UserInitialDate = startDate;
				UserFinalDate = endDate;
			}
			else
			{
				endDate = Today;
				// Without a custom range, the pickers start out spanning 1 January 2000 to today.
				UserInitialDate = new DateTime(2000, 1, 1);
				UserFinalDate = Today;
			}


			PickerChoices = new ObservableCollection<AccountPickListDTO>
			{
				new AccountPickListDTO()
				{
					AccountName = EvroRa.Resources.Strings.AllAccountTransactionFilterButtonText,
					AccountId =  EvroRa.Resources.Strings.AllAccountTransactionFilterButtonText
				},
			};

			// A null overview list leaves only the all-accounts choice.
			if (accountService.AccountOverviewList != null)
			{
				foreach (var item in accountService.AccountOverviewList)
				{
					var option = new AccountPickListDTO()
					{
						AccountName = item.AccountNameWithStatus,
						AccountId = item.Id
					};
					PickerChoices.Add(option);
				}
			}
		}

		/// <summary>
		/// Runs after the constructor has filled PickerChoices. For example, a SelectedAccountId
		/// equal to the all-accounts text matches the first entry, giving index 0. The loop does
		/// not stop at the first match, so if ids repeat, the last matching entry is selected.
		/// </summary>
		public override async Task Init()
		{
			await base.Init();

			if (!string.IsNullOrEmpty(SelectedAccountId))
			{
				int index = 0;
				foreach (var item in PickerChoices)
				{
					if (item.AccountId.Equals(SelectedAccountId))
					{
						SelectedAccount = item;
						SelectedAccountIndex = index;
					}
					index++;
				}
			}

		}
	}
}
