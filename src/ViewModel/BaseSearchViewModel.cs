using System;
using System.Globalization;
using EvroRa.Analytics;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Base for the search screens (claims, transactions): the search text and the filter values
    /// the filter screen sends back, the paging state, and the list flags the pages bind to. A
    /// derived class loads a page of results in GetFilteredList and turns the filter values into
    /// request fields with the Determine methods.
    /// </summary>
    public abstract class BaseSearchViewModel : AppViewModel
    {
        /// <summary>
        /// The date format of the request's StartDate and EndDate.
        /// </summary>
        private const string RequestDateFormat = "MM/dd/yyyy";

        private string _search;
        private string _sort;
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _customDateSelected;
        private int _currentPage;
        private long _totalNumberOfItems;
        private bool _canFetch;
        private bool _isBusy;
        private bool _isListEnabled;
        private bool _isListTextEnabled;
        private bool _isLoaded = true;
        private bool _isNewSearch = true;

        /// <summary>
        /// The claim search is the search screen that does not name its own page.
        /// </summary>
        protected override PageName PageName => PageName.ClaimSearch;

        /// <summary>
        /// The text typed in the search box.
        /// </summary>
        public string Search
        {
            get => _search;
            set => SetProperty(ref _search, value);
        }

        /// <summary>
        /// The sort order chosen on the filter screen ("" or null: the server's default order).
        /// </summary>
        public string Sort
        {
            get => _sort;
            set => SetProperty(ref _sort, value);
        }

        /// <summary>
        /// The first day of the date range; unset (default) until a filter is applied.
        /// </summary>
        public DateTime StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        /// <summary>
        /// The last day of the date range; unset (default) until a filter is applied.
        /// </summary>
        public DateTime EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        /// <summary>
        /// True when the date range is one the member picked day by day rather than a preset.
        /// </summary>
        public bool CustomDateSelected
        {
            get => _customDateSelected;
            set => SetProperty(ref _customDateSelected, value);
        }

        /// <summary>
        /// The last page asked for (1-based); 0 before the first request.
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set => SetProperty(ref _currentPage, value);
        }

        /// <summary>
        /// How many items the server has for the current search.
        /// </summary>
        public long TotalNumberOfItems
        {
            get => _totalNumberOfItems;
            set => SetProperty(ref _totalNumberOfItems, value);
        }

        /// <summary>
        /// True while there are more pages to load; shows the load-more button.
        /// </summary>
        public bool CanFetch
        {
            get => _canFetch;
            set => SetProperty(ref _canFetch, value);
        }

        /// <summary>
        /// True while a page is being loaded.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// True once a search has answered, so the list is shown and more can be loaded.
        /// </summary>
        public bool IsListEnabled
        {
            get => _isListEnabled;
            set => SetProperty(ref _isListEnabled, value);
        }

        /// <summary>
        /// True when the last page came back empty, so the empty-list text is shown.
        /// </summary>
        public bool IsListTextEnabled
        {
            get => _isListTextEnabled;
            set => SetProperty(ref _isListTextEnabled, value);
        }

        /// <summary>
        /// False while a further page is on its way.
        /// </summary>
        public bool IsLoaded
        {
            get => _isLoaded;
            set => SetProperty(ref _isLoaded, value);
        }

        /// <summary>
        /// True when the next load starts the results afresh; false when it adds a page.
        /// </summary>
        public bool IsNewSearch
        {
            get => _isNewSearch;
            set => SetProperty(ref _isNewSearch, value);
        }

        /// <summary>
        /// Loads the next page of results for the current search and filter values.
        /// </summary>
        protected abstract void GetFilteredList();

        /// <summary>
        /// The sort order for the request, or null for the server's default order.
        /// </summary>
        protected string DetermineSortOrder()
        {
            return string.IsNullOrEmpty(Sort) ? null : Sort;
        }

        /// <summary>
        /// The start of the date range for the request (MM/dd/yyyy), or null when no range is set.
        /// </summary>
        protected string DetermineStartDate()
        {
            return FormatRequestDate(StartDate);
        }

        /// <summary>
        /// The end of the date range for the request (MM/dd/yyyy), or null when no range is set.
        /// </summary>
        protected string DetermineEndDate()
        {
            return FormatRequestDate(EndDate);
        }

        /// <summary>
        /// The search text for the request without surrounding spaces, or null when there is none.
        /// </summary>
        protected string DetermineSearchPhrase()
        {
            return string.IsNullOrWhiteSpace(Search) ? null : Search.Trim();
        }

        private static string FormatRequestDate(DateTime date)
        {
            return date == default(DateTime) ? null : date.ToString(RequestDateFormat, CultureInfo.InvariantCulture);
        }
    }
}
