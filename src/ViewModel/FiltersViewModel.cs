/*
 * Drives the filter sheet for search pages, translating picker indexes into the sort, status and
 * date-range values that a SearchFilter carries. The constructor maps incoming filter values back
 * to picker indexes and sets the default custom range. It creates the commands last, so setters
 * that fire picker commands during construction find them null. On Apply, ChangeFilterValue turns
 * the three indexes into Sort, Show, From1 and From2, which are packed into a SearchFilter,
 * broadcast on the "UpdateFilters" message and followed by a pop. The two date pickers store the
 * chosen bounds in UserInitialDate and UserFinalDate and share a cancellation source through Keys.
 */
using EvroRa.Common;
using EvroRa.Commands;
using EvroRa.Models;
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Services;
using System.Threading;
using EvroRa.Resources;
using EvroRa.Helpers;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class FiltersViewModel : AppViewModel
    {
        /// <summary>
        /// Fixed at construction, so the preset ranges stay anchored to the day the sheet opened,
        /// even if it stays open past midnight.
        /// </summary>
        private readonly DateTime today;
        private readonly DateTime lastWeek;
        private readonly DateTime lastMonth;
        private readonly DateTime last3Month;
        private readonly DateTime last6Month;


        /// <summary>
        /// Custom range bounds. Each picker uses the other bound as its limit, so the start can't
        /// pass the end.
        /// </summary>
        private DateTime _userInitialDate;
        private DateTime _userFinalDate;

        private int _selectedIndexSort;
        private bool _accesibilitySetFocusFromDate;
        private bool _accesibilitySetFocusToDate;
        private int _selectedIndexFrom;
        private int _selectedIndexShow;

        private string _show;

        private DateTime _from1;
        private DateTime _from2;

        private bool _customSelected;

        private string _sort;
        private int _navigator;
        private bool _isSegmentedVisible;

        private readonly IAccountService accountService;
        private SearchFilter _filters;

        protected override PageName PageName => PageName.Filters;

        // GETTER/SETTERS
        public DateTime UserInitialDate
        {
            get => _userInitialDate;
            set
            {
                SetProperty(ref _userInitialDate, value);
            }
        }

        public DateTime UserFinalDate
        {
            get => _userFinalDate;
            set
            {
                SetProperty(ref _userFinalDate, value);
            }
        }

        public int SelectedIndexSort
        {
            get => _selectedIndexSort;
            set
            {
                SetProperty(ref _selectedIndexSort, value);
            }
        }
        public bool AccesibilitySetFocusFromDate
        {
            get => _accesibilitySetFocusFromDate;
            set
            {
                SetProperty(ref _accesibilitySetFocusFromDate, value);
            }
        }
        public bool AccesibilitySetFocusToDate
        {
            get => _accesibilitySetFocusToDate;
            set
            {
                SetProperty(ref _accesibilitySetFocusToDate, value);
            }
        }
        /// <summary>
        /// Index 6 opens the start picker and index 7 the end picker; any other index clears
        /// CustomSelected. The check runs after SetProperty whether or not the value changed. The
        /// ?. guards the constructor, which sets this property before the commands exist.
        /// </summary>
        public int SelectedIndexFrom
        {
            get => _selectedIndexFrom;
            set
            {
                SetProperty(ref _selectedIndexFrom, value);

                if (_selectedIndexFrom == 6)
                {
                    ShowFromDatePickerCommand?.Execute(null);
                }
                else if (_selectedIndexFrom == 7)
                {
                    ShowToDatePickerCommand?.Execute(null);
                }
                else
                {
                    CustomSelected = false;
                }
            }
        }
        public int SelectedIndexShow
        {
            get => _selectedIndexShow;
            set
            {
                SetProperty(ref _selectedIndexShow, value);
            }
        }

        public string Show
        {
            get => _show;
            set
            {
                SetProperty(ref _show, value);
            }
        }

        public DateTime From1
        {
            get => _from1;
            set
            {
                SetProperty(ref _from1, value);
            }
        }

        public DateTime From2
        {
            get => _from2;
            set
            {
                SetProperty(ref _from2, value);
            }
        }
        
        public bool CustomSelected
        {
            get => _customSelected;
            set
            {
                SetProperty(ref _customSelected, value);
            }
        }

        public string Sort
        {
            get => _sort;
            set
            {
                SetProperty(ref _sort, value);
            }
        }
        public int Navigator
        {
            get => _navigator;
            set
            {
                SetProperty(ref _navigator, value);
            }
        }
        public bool IsSegmentedVisible
        {
            get => _isSegmentedVisible;
            set
            {
                SetProperty(ref _isSegmentedVisible, value);
            }
        }

        public SearchFilter Filters
        {
            get => _filters;
            set
            {
                SetProperty(ref _filters, value);
            }
        }
        #region Methods

        /// <summary>
        /// Translates the three picker indexes into filter values. Unknown indexes fall back to no
        /// sort, all dates from 2000-01-01 to today, and no status. For example, SelectedIndexFrom
        /// 2 gives From1 = today minus 30 days and From2 = today.
        /// </summary>
        public void ChangeFilterValue()
        {
            switch (SelectedIndexSort)
            {
                case 0:
                    Sort = "";
                    break;
                case 1:
                    Sort = "DATE";
                    break;
                case 2:
                    Sort = "STATUS";
                    break;
                case 3:
                    Sort = "VENDOR";
                    break;
                default:
                    Sort = "";
                    break;
            }
            
            switch (SelectedIndexFrom)
            {
                case 0:
                    From1 = new DateTime(2000, 1, 1);
                    From2 = today;
                    break;
                case 1:
                    From1 = lastWeek;
                    From2 = today;
                    break;
                case 2:
                    From1 = lastMonth;
                    From2 = today;
                    break;
                case 3:
                    From1 = last3Month;
                    From2 = today;
                    break;
                case 4:
                    From1 = last6Month;
                    From2 = today;
                    break;
                // Indexes 6, 7 and 8 use the user's custom dates; index 5 has no case and falls
                // to the default.
                case 6:
                    From1 = UserInitialDate;
                    From2 = UserFinalDate;
                    break;
                case 7:
                case 8:
                    From1 = UserInitialDate;
                    From2 = UserFinalDate;
                    break;
                default:
                    From1 = new DateTime(2000, 1, 1);
                    From2 = today;
                    break;
            }

            switch (SelectedIndexShow)
            {
                case 0:
                    Show = "";
                    break;
                case 1:
                    Show = "ALL";
                    break;
                case 2:
                    Show = "PAID";
                    break;
                case 3:
                    // This value matches the literal "IN PROGRESS" used by the constructor.
                    Show = "IN PROGRESS";
                    break;
                case 4:
                    Show = "INCOMPLETE";
                    break;
                default:
                    Show = "";
                    break;
            }
        }
        
        #endregion

        #region Commands

        // CANCEL COMMAND
        public RelayCommand CancelCommand { get; private set; } // Cancel Command
        /// <summary>
        /// Disabled until PopAsync returns, so a second tap can't pop a further page.
        /// </summary>
        protected async void Cancel()
        {
            CancelCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.CancelFilter, PageName);

            await Navigation.PopAsync();


            CancelCommand.CanRun = true;
        }

        // APPLY COMMAND
        public RelayCommand ApplyCommand { get; private set; } // Apply Command
        /// <summary>
        /// Rejects a filter that selects nothing. With no sort and the all-dates range, it shows an
        /// error when the status segment is hidden or left at index 0. For example, on the
        /// transactions page, where the segment is hidden, sort 0 with range 0 always fails, while
        /// picking range 1 passes.
        /// </summary>
        protected async void Apply()
        {
            ApplyCommand.CanRun = false;
            
            AnalyticsHelper.Track(UserTapped.ApplyFilter, PageName);

            if (SelectedIndexSort == 0 && SelectedIndexFrom == 0)
            {
                if (!IsSegmentedVisible || (IsSegmentedVisible && SelectedIndexShow == 0))
                {
                    await DisplayAlert(Strings.Error, Strings.YouMustSelectOneFilter, Strings.Ok, new CancellationTokenSource());
                    // Skips sending and popping but still reaches the line that re-enables the
                    // command.
                    goto Done;
                }
            }
            
            // Recomputes Sort, Show and the date range from the current indexes before building
            // the filter.
            ChangeFilterValue();
            SearchFilter newFilters = new SearchFilter() { Sort = Sort, Show = Show, StartDate = From1, EndDate = From2, CustomDateSelected = CustomSelected };

            // Subscribers to "UpdateFilters" receive the new filter with this view model as
            // sender. It is sent before the pop, so listeners have it before the sheet closes.
            MessagingCenter.Send<Object, SearchFilter>(this, "UpdateFilters", newFilters);

            await Navigation.PopAsync();

            Done:

            ApplyCommand.CanRun = true;
        }


        public RelayCommand ShowFromDatePickerCommand { get; private set; } // Show From Date Picker Command

        /// <summary>
        /// Offers dates from 2000-01-01 up to the current end date. A confirmed choice becomes the
        /// start and marks the range custom; a dismissal leaves both unchanged.
        /// </summary>
        private async Task ShowFromDatePicker()
        {
            var actionSheetCancelTokenSource = new CancellationTokenSource();
            var cancelToken = actionSheetCancelTokenSource.Token;
            // Storing the source in the shared Keys field lets other code cancel this prompt; each
            // call replaces the previous source.
            Keys.actionSheetCancellationTokenSource = actionSheetCancelTokenSource;

            ShowFromDatePickerCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.FromDate, PageName);

            // Any exception from the prompt, including cancellation through the token, is
            // swallowed, so the command is still re-enabled below.
            try
            {
                var result = await Dialogs.DatePromptAsync(new DatePromptConfig()
                {
                    Title = "From...",
                    MaximumDate = UserFinalDate,
                    MinimumDate = new DateTime(2000, 1, 1),
                },
                cancelToken);

                if (result.Ok)
                {
                    CustomSelected = true;
                    UserInitialDate = result.SelectedDate;
                }
            }
            catch
            {
            }

            ShowFromDatePickerCommand.CanRun = true;
        }

        public RelayCommand ShowToDatePickerCommand { get; private set; } // Show To Date Picker Command
        /// <summary>
        /// Offers dates from the current start date up to today at midnight, built from
        /// DateTime.Now. A confirmed choice becomes the end and marks the range custom.
        /// </summary>
        private async Task ShowToDatePicker()
        {
            var actionSheetCancelTokenSource = new CancellationTokenSource();
            var cancelToken = actionSheetCancelTokenSource.Token;
            Keys.actionSheetCancellationTokenSource = actionSheetCancelTokenSource;
            ShowToDatePickerCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.ToDate, PageName);

            try
            {
                var result = await Dialogs.DatePromptAsync(new DatePromptConfig()
                {
                    MaximumDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                    MinimumDate = UserInitialDate,
                },cancelToken);

                if (result.Ok)
                {
                    CustomSelected = true;
                    UserFinalDate = result.SelectedDate;
                }
            }
            catch { }
            

            ShowToDatePickerCommand.CanRun = true;
        }
        #endregion 

        /// <summary>
        /// sort must not be null, since Equals is called on it; an unmatched sort or show leaves
        /// its index at 0. searchPage decides whether the status segment is shown: it is hidden for
        /// "transactions" and "hsoad" and shown for "statements" and any other value.
        /// </summary>
        public FiltersViewModel(IAccountService accountService, string searchPage, string sort, DateTime from, DateTime from2, string show, bool customSelected)
        {
            // lastWeek and the other presets use DateTime.Today. An incoming from date therefore
            // selects a preset only when it is exactly that midnight value for today.
            today = DateTime.Now.Date;
            lastWeek = DateTime.Today.AddDays(-7);
            lastMonth = DateTime.Today.AddDays(-30);
            last3Month = DateTime.Today.AddDays(-90);
            last6Month = DateTime.Today.AddDays(-180);

            switch (searchPage)
            {
                case "transactions":
                    IsSegmentedVisible = false;
                    break;
                case "statements":
                    IsSegmentedVisible = true;
                    break;
                case "hsoad":
                    IsSegmentedVisible = false;
                    break;
                default:
                    IsSegmentedVisible = true;
                    break;
            }
                        
            if (sort.Equals("DATE"))
            {
                SelectedIndexSort = 1;
            }
            else if (sort.Equals("STATUS"))
            {
                SelectedIndexSort = 2;
            }
            else if (sort.Equals("VENDOR"))
            {
                SelectedIndexSort = 3;
            }

            // Maps the incoming start date back to a preset; any other date leaves the index at 0.
            if (from.Equals(lastWeek))
            {
                SelectedIndexFrom = 1;
            }
            else if (from.Equals(lastMonth))
            {
                SelectedIndexFrom = 2;
            }
            else if (from.Equals(last3Month))
            {
                SelectedIndexFrom = 3;
            }
            else if (from.Equals(last6Month))
            {
                SelectedIndexFrom = 4;
            }
            else
            {
                if (from2 != new DateTime())
                {
                    SelectedIndexFrom = 0;
                }
                else if (from.Equals(new DateTime()))
                {
                    SelectedIndexFrom = 0;
                }
            }

            if (customSelected)
            {
                // Index 8 matches no preset and keeps the custom dates in ChangeFilterValue unless
                // a picker changes it.
                SelectedIndexFrom = 8;
                // Set after the index because assigning SelectedIndexFrom 8 runs its setter's else
                // branch, which clears CustomSelected.
                CustomSelected = true;
                UserInitialDate = from;
                UserFinalDate = from2;
            }
            else
            {
                from2 = today;
                // Without a custom range, the pickers start at 2000-01-01 to today, matching the
                // all-dates preset.
                UserInitialDate = new DateTime(2000, 1, 1);
                UserFinalDate = today;
            }
            

            switch (show)
            {
                case "":
                    SelectedIndexShow = 0;
                    break;
                case "ALL":
                    SelectedIndexShow = 1;
                    break;
                case "PAID":
                    SelectedIndexShow = 2;
                    break;
                case "IN PROGRESS":
                    SelectedIndexShow = 3;
                    break;
                case "INCOMPLETE":
                    SelectedIndexShow = 4;
                    break;
            }

            // Commands are created last; earlier setters that try to execute picker commands skip
            // them through ?.
            CancelCommand = new RelayCommand(Cancel);
            ApplyCommand = new RelayCommand(Apply);
            ShowFromDatePickerCommand = new RelayCommand(async () => await ShowFromDatePicker()); 
            ShowToDatePickerCommand = new RelayCommand(async () => await ShowToDatePicker());
        }
            
    }
}
