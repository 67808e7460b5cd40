using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Helpers;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Base for the filter screens of the searches (claims, transactions): the search text, sort
    /// and date range being edited, the member's own From and To dates with their date pickers,
    /// and the cancel command that leaves the screen.
    /// </summary>
    public abstract class BaseFilterViewModel : AppViewModel
    {
        /// <summary>
        /// The earliest date the From picker offers; also where a full range starts.
        /// </summary>
        private static readonly DateTime EarliestDate = new DateTime(2000, 1, 1);

        private string _searchPhrase;
        private string _sort;
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _customDateSelected;
        private DateTime _userInitialDate;
        private DateTime _userFinalDate;
        private bool _isSegmentedVisible = true;

        /// <summary>
        /// The search text the filter is applied with.
        /// </summary>
        public string SearchPhrase
        {
            get => _searchPhrase;
            set => SetProperty(ref _searchPhrase, value);
        }

        /// <summary>
        /// The chosen sort order ("" when none is chosen).
        /// </summary>
        public string Sort
        {
            get => _sort;
            set => SetProperty(ref _sort, value);
        }

        /// <summary>
        /// The first day of the range to search: the member's From date when a custom range is
        /// chosen, otherwise the start of the preset range last set.
        /// </summary>
        public DateTime StartDate
        {
            get => CustomDateSelected ? UserInitialDate : _startDate;
            set => SetProperty(ref _startDate, value);
        }

        /// <summary>
        /// The last day of the range to search: the member's To date when a custom range is
        /// chosen, otherwise the end of the preset range last set.
        /// </summary>
        public DateTime EndDate
        {
            get => CustomDateSelected ? UserFinalDate : _endDate;
            set => SetProperty(ref _endDate, value);
        }

        /// <summary>
        /// True when the member picked the From or To date; shows the two dates.
        /// </summary>
        public bool CustomDateSelected
        {
            get => _customDateSelected;
            set => SetProperty(ref _customDateSelected, value);
        }

        /// <summary>
        /// The From date of the member's own range.
        /// </summary>
        public DateTime UserInitialDate
        {
            get => _userInitialDate;
            set => SetProperty(ref _userInitialDate, value);
        }

        /// <summary>
        /// The To date of the member's own range.
        /// </summary>
        public DateTime UserFinalDate
        {
            get => _userFinalDate;
            set => SetProperty(ref _userFinalDate, value);
        }

        /// <summary>
        /// Whether the status choices are shown; true unless a screen hides them.
        /// </summary>
        public bool IsSegmentedVisible
        {
            get => _isSegmentedVisible;
            set => SetProperty(ref _isSegmentedVisible, value);
        }

        /// <summary>
        /// Today's date, without a time.
        /// </summary>
        public DateTime Today => DateTime.Today;

        /// <summary>
        /// Leaves the filter screen without applying anything.
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Asks for the From date of a custom range.
        /// </summary>
        public RelayCommand ShowFromDatePickerCommand { get; private set; }

        /// <summary>
        /// Asks for the To date of a custom range.
        /// </summary>
        public RelayCommand ShowToDatePickerCommand { get; private set; }

        protected BaseFilterViewModel()
        {
            CancelCommand = new RelayCommand(async () => await Cancel());
            ShowFromDatePickerCommand = new RelayCommand(async () => await ShowFromDatePicker());
            ShowToDatePickerCommand = new RelayCommand(async () => await ShowToDatePicker());
        }

        private async Task Cancel()
        {
            CancelCommand.CanRun = false;
            await Navigation.PopAsync();
            CancelCommand.CanRun = true;
        }

        /// <summary>
        /// The From date can be from 1 January 2000 up to the To date. The token source is kept in
        /// Keys so the idle timeout can close the picker.
        /// </summary>
        private async Task ShowFromDatePicker()
        {
            ShowFromDatePickerCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.FromDate, PageName);

            var tokenSource = new CancellationTokenSource();
            Keys.actionSheetCancellationTokenSource = tokenSource;

            try
            {
                var result = await Dialogs.DatePromptAsync(new DatePromptConfig
                {
                    SelectedDate = UserInitialDate,
                    MinimumDate = EarliestDate,
                    MaximumDate = UserFinalDate,
                }, tokenSource.Token);

                if (result.Ok)
                {
                    UserInitialDate = result.SelectedDate;
                    CustomDateSelected = true;
                }
            }
            catch (OperationCanceledException ex)
            {
                _log.Debug(ex);
            }

            ShowFromDatePickerCommand.CanRun = true;
        }

        /// <summary>
        /// The To date can be from the From date up to today.
        /// </summary>
        private async Task ShowToDatePicker()
        {
            ShowToDatePickerCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ToDate, PageName);

            var tokenSource = new CancellationTokenSource();
            Keys.actionSheetCancellationTokenSource = tokenSource;

            try
            {
                var result = await Dialogs.DatePromptAsync(new DatePromptConfig
                {
                    SelectedDate = UserFinalDate,
                    MinimumDate = UserInitialDate,
                    MaximumDate = Today,
                }, tokenSource.Token);

                if (result.Ok)
                {
                    UserFinalDate = result.SelectedDate;
                    CustomDateSelected = true;
                }
            }
            catch (OperationCanceledException ex)
            {
                _log.Debug(ex);
            }

            ShowToDatePickerCommand.CanRun = true;
        }
    }
}
