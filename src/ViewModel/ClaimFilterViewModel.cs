/*
 * Backs the claim filter page. The constructor turns the incoming sort, status, search phrase and
 * date range into picker indexes, and the user then changes those indexes. Apply turns the indexes
 * back into filter values and dates through FilterExtension and sends them as a SearchFilter on
 * the "UpdateFilters" message before the page is popped. The date-range index also drives custom
 * date entry: index 6 or 7 opens a date picker, and any other index clears CustomDateSelected.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Models;
using EvroRa.Resources;
using System;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class ClaimFilterViewModel : BaseFilterViewModel
    {
        #region - Fields -
        private int _selectedIndexSort;
        private bool _accesibilitySetFocusFromDate;
        private bool _accesibilitySetFocusToDate;
        private int _selectedIndexFrom;
        private int _selectedIndexShow;
        private string _show;
        #endregion

        #region - Properties -
        protected override PageName PageName
        {
            get { return PageName.Filters; }
        }

        /// <summary>
        /// Index into the claim sort choices. A value of 0 here, together with a date-range index
        /// of 0, counts as no filter chosen in Apply.
        /// </summary>
        public int SelectedIndexSort
        {
            get
            {
                return _selectedIndexSort;
            }
            set
            {
                SetProperty(ref _selectedIndexSort, value);
            }
        }

        public bool AccesibilitySetFocusFromDate
        {
            get
            {
                return _accesibilitySetFocusFromDate;
            }
            set
            {
                SetProperty(ref _accesibilitySetFocusFromDate, value);
            }
        }

        public bool AccesibilitySetFocusToDate
        {
            get
            {
                return _accesibilitySetFocusToDate;
            }
            set
            {
                SetProperty(ref _accesibilitySetFocusToDate, value);
            }
        }

        /// <summary>
        /// Date-range choice index. Besides selecting a range, its setter can open the date
        /// pickers.
        /// </summary>
        public int SelectedIndexFrom
        {
            get
            {
                return _selectedIndexFrom;
            }
            set
            {
                SetProperty(ref _selectedIndexFrom, value);
                // Index 6 opens the start-date picker and 7 the end-date picker. Every other index
                // clears CustomDateSelected, including the 8 the constructor uses for a custom
                // range. The ?. skips the call while a picker command is unassigned.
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
                    CustomDateSelected = false;
                }
            }
        }

        public int SelectedIndexShow
        {
            get
            {
                return _selectedIndexShow;
            }
            set
            {
                SetProperty(ref _selectedIndexShow, value);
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
        #endregion


        #region - Methods -
        /// <summary>
        /// Converts the three picker indexes back into a sort string, a status string and a
        /// start/end pair from the date-range index. The applied dates are also copied into
        /// UserInitialDate and UserFinalDate, so both pairs hold the same range afterwards.
        /// </summary>
        public void ChangeFilterValue()
        {
            Sort = FilterExtension.GetFilterValueFromInt(AdvancedFilterType.ClaimSort, SelectedIndexSort);
            Show = FilterExtension.GetFilterValueFromInt(AdvancedFilterType.ClaimStatus, SelectedIndexShow);

            var result = FilterExtension.GetFilterDateRangeFromInt(AdvancedFilterType.DateRange, SelectedIndexFrom);
            StartDate = result.Item1;
            EndDate = result.Item2;
            UserInitialDate = StartDate;
            UserFinalDate = EndDate;
        }

        public RelayCommand ApplyCommand { get; private set; }
        /// <summary>
        /// The command is disabled while this runs so repeated taps cannot send several filters.
        /// Every exit path, including the two alert returns, turns it back on.
        /// </summary>
        protected async void Apply()
        {
            ApplyCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ApplyFilter, PageName); 
            // A filter is required. With sort and date range both at 0, the request is refused
            // unless the status selector is visible and has a non-zero index. Example: sort 0,
            // range 0, selector visible, status 2 passes; the same with status 0, or with the
            // selector hidden, shows the alert.
            if (SelectedIndexSort == 0 && SelectedIndexFrom == 0)
            {
                if (!IsSegmentedVisible)
                {
                    await DisplayAlert(Strings.Error, Strings.YouMustSelectOneFilter, Strings.Ok);
                    ApplyCommand.CanRun = true;
                    return;
                }
                else
                {
                    if (SelectedIndexShow == 0)
                    {
                        await DisplayAlert(Strings.Error, Strings.YouMustSelectOneFilter, Strings.Ok);
                        ApplyCommand.CanRun = true;
                        return;
                    }
                }

            }
            ChangeFilterValue();
            var result = new SearchFilter { SearchPhrase = SearchPhrase, Sort = Sort, Show = Show, StartDate = StartDate, EndDate = EndDate, CustomDateSelected = CustomDateSelected };
            // ClaimSearchViewModel subscribes to "UpdateFilters" and reloads its list from page 1
            // with these values. The message goes out before this page is popped.
            MessagingCenter.Send((object)this, "UpdateFilters", result);
            await Navigation.PopAsync();
            ApplyCommand.CanRun = true;
        }

        public RelayCommand CancelFilterCommand { get; private set; }
        /// <summary>
        /// Leaves without sending "UpdateFilters", so the search page keeps its previous filters.
        /// </summary>
        protected async void CancelFilter()
        {
            CancelFilterCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ApplyFilter, PageName);
            await Navigation.PopAsync();
            CancelFilterCommand.CanRun = true;
        }
        #endregion
        /// <summary>
        /// Maps the incoming values to picker indexes. Assigning SelectedIndexFrom runs its setter,
        /// so a derived index of 6 or 7 opens a picker here as well.
        /// </summary>
        public ClaimFilterViewModel(string sort, DateTime startDate, DateTime endDate, bool customDateSelected, string searchPhrase, string show)
        {
            ApplyCommand = new RelayCommand(Apply, true);
            CancelFilterCommand = new RelayCommand(CancelFilter, true);
            SearchPhrase = FilterExtension.GetFilterValueFromString(AdvancedFilterType.SearchPhrase, searchPhrase);
            SelectedIndexSort = FilterExtension.GetIntValueFromString(AdvancedFilterType.ClaimSort, sort);
            SelectedIndexShow = FilterExtension.GetIntValueFromString(AdvancedFilterType.ClaimStatus, show);
            SelectedIndexFrom = FilterExtension.GetFilterIndexFromDate(AdvancedFilterType.DateRange, startDate);
            // For a custom range the index is forced to 8, and CustomDateSelected is set
            // afterwards because the setter clears it for 8. Otherwise the user dates default to 1
            // January 2000 through Today.
            if (customDateSelected)
            {
                SelectedIndexFrom = 8;
                CustomDateSelected = true;
                UserInitialDate = startDate;
                UserFinalDate = endDate;
            }
            else
            {
                UserInitialDate = new DateTime(2000, 1, 1);
                UserFinalDate = Today;
            }


        }
    }
}
