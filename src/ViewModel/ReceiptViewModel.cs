/*
 * Lists the user's receipts one page at a time, with search, sort filters, an optional grouped
 * list layout and upload. Setting IsRefreshing requests a reload. RefreshCommand then clears the
 * paging state and loads page 0 with the current filter, and LoadMore fetches the following pages.
 * Each page is merged into ReceiptList, either as a single unnamed group or grouped by category or
 * claim status. _paging, _totalCount and TotalThresholdSize together track how far loading has got
 * and whether more pages remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;
using EvroRa.Services.Interface;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class ReceiptViewModel : AppViewModel
    {
        /// <summary>
        /// Together with _paging this sets the window that is requested: page 2 asks for items 40
        /// to 59.
        /// </summary>
        const int PageSize = 20;

        /// <summary>
        /// The list starts sorted A to Z. SelectedFilterCommand and LoadReceiptList replace this
        /// filter.
        /// </summary>
        private Filter _currentFilter = new Filter("FilterAZ", Strings.FilterAZ);

        /// <summary>
        /// Zero-based page index. 0 means the next load replaces the list instead of extending it.
        /// </summary>
        int _paging = 0;

        /// <summary>
        /// Items received since the last clear, compared with the server's total to detect the last
        /// page.
        /// </summary>
        int _totalCount = 0;

        string _currentSearchText;

        /// <summary>
        /// Every item loaded so far, kept so that a layout change can rebuild the groups from all
        /// pages.
        /// </summary>
        List<ReceiptDataDto> _allReceiptData;

        bool _isGrid = true;

        bool _hasGroup;

        bool _isRefreshing;

        bool _isLoadingMore;

        bool _showFilterView;

        /// <summary>
        /// Stays 1 while more pages may exist and becomes -1 once everything, or nothing, has been
        /// loaded. ClearReceiptList sets it back to 1.
        /// </summary>
        int _totalThresholdSize = 1;

        ObservableCollection<ReceiptDataDtoGroup> _receiptList;

        List<Filter> _filterList;

        RelayCommand<Filter> _selectedFilterCommand;

        public string _uploadedReceipts;

        public ReceiptDataDto _receipt;

        readonly IAccountService _accountService;

        readonly IReceiptService _receiptService;

        readonly IMediaService _mediaService;

        readonly IFeatureFlagManager _featureFlagManager;


        protected override PageName PageName => PageName.ReceiptFolder;

        public bool HasGroup
        {
            get => _hasGroup;
            set => SetProperty(ref _hasGroup, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            set => SetProperty(ref _isLoadingMore, value);
        }

        public bool IsGrid
        {
            get => _isGrid;
            set => SetProperty(ref _isGrid, value);
        }

        public bool ShowFilterView
        {
            get => _showFilterView;
            set => SetProperty(ref _showFilterView, value);
        }

        public int TotalThresholdSize
        {
            get => _totalThresholdSize;
            set => SetProperty(ref _totalThresholdSize, value);
        }

        public ObservableCollection<ReceiptDataDtoGroup> ReceiptList
        {
            get => _receiptList;
            set => SetProperty(ref _receiptList, value);
        }

        public List<Filter> FilterList
        {
            get => _filterList;
            set => SetProperty(ref _filterList, value);
        }

        public RelayCommand<Filter> SelectedFilterCommand
        {
            get => _selectedFilterCommand;
            set => SetProperty(ref _selectedFilterCommand, value);
        }

        public string UploadedReceipts
        {
            get => _uploadedReceipts;
            set => SetProperty(ref _uploadedReceipts, value);
        }

        public ReceiptDataDto Receipt
        {
            get => _receipt;
            set => SetProperty(ref _receipt, value);
        }

        public RelayCommand GroupUngroupDataCommand { get; }

        public RelayCommand LoadMoreCommand { get; }

        public RelayCommand UploadCommand { get; }

        public RelayCommand RefreshCommand { get; }

        public RelayCommand<string> SearchCommand { get; }

        public RelayCommand<ReceiptDataDto> GoToReceiptDetailsCommand { get; }


        public ReceiptViewModel(
            IReceiptService receiptService, 
            IMediaService mediaService, 
            IFeatureFlagManager featureFlagManager, 
            IAccountService accountService)
        {
            _accountService = accountService;
            _receiptService = receiptService;
            _mediaService = mediaService;
            _featureFlagManager = featureFlagManager;

            UploadCommand = new RelayCommand(async () => await Upload());
            LoadMoreCommand = new RelayCommand(async () => await LoadMore(_currentFilter));
            RefreshCommand = new RelayCommand(async () => await RefreshList());
            SearchCommand = new RelayCommand<string>(SearchByLabel);
            // Rebuilds the whole list from _allReceiptData instead of appending, because
            // fromChangedLayout is true.
            GroupUngroupDataCommand = new RelayCommand(() => AddAndGroupedReceiptData(_allReceiptData, true));
            ReceiptList = new ObservableCollection<ReceiptDataDtoGroup>();
            GoToReceiptDetailsCommand = new RelayCommand<ReceiptDataDto>(async (x) => await GoToReceiptDetails(x));
            // Choosing a filter neither clears nor loads the list. It only stores the filter and
            // raises IsRefreshing.
            SelectedFilterCommand = new RelayCommand<Filter>((Filter filter) => { _currentFilter = filter; IsRefreshing = true; });
        }

        public override async Task Init()
        {
            // Without this feature the filter list stays empty and hidden, and sorting stays A to
            // Z.
            if (_featureFlagManager.IsEnabled(Features.ReceiptFolderAdvance))
            {
                CreateFilterList();
            }

            // No load starts here; the list loads only when RefreshCommand runs.
            IsRefreshing = true;
        }

        async Task RefreshList()
        {
            ClearReceiptList();
            await LoadReceiptList(_currentFilter);
        }

        async Task LoadMore(Filter filter = null)
        {
            // This guard keeps a next-page load from overlapping a refresh or another page load.
            if (IsLoadingMore || IsRefreshing)
            {
                return;
            }
            IsLoadingMore = true;
            // The page index is advanced before the request, so the first call of LoadMore fetches
            // page 1.
            _paging++;
            await LoadReceiptList(filter);
            IsLoadingMore = false;
        }

        async Task LoadReceiptList(Filter filter = null)
        {
            // The filter passed in becomes the current filter, which the grouping below reads.
            _currentFilter = filter;
            var command = new ReceiptListCommand()
            {
                employeeId = _accountService?.CurrentUser?.SelectedEmployer?.EmployeeID,
                sessionId = _accountService?.CurrentUser?.SessionID,
                CurrentPage = _paging,
                PageSize = PageSize,
                SearchCriteria = _currentSearchText,
                SortType = ((SortReceiptBy)filter.DisplayName).Value,
            };

            var result = await _receiptService.GetAll(command);
            // A null result or a total of zero marks loading as finished and shows a zero count.
            if (result == null || result.Response.TotalResults == 0)
            {
                //No Results
                TotalThresholdSize = -1;
                UploadedReceipts = Strings.Results + " (0)";
            }
            else
            {
                // The list changes run on the main thread and may finish after IsRefreshing is
                // cleared below.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Page 0 replaces the stored items; later pages are appended, so
                    // _allReceiptData matches what has been loaded.
                    _allReceiptData = _paging == 0 ? result.Response.Data : _allReceiptData.Concat(result.Response.Data).ToList();
                    AddAndGroupedReceiptData(result.Response.Data);
                    _totalCount += result.Response.Data.Count;

                    // With 45 results, pages 0 and 1 bring the count to 40, which is below 45.
                    // Page 2 adds 5, the count reaches 45, and the threshold turns to -1.
                    if (_totalCount >= result.Response.TotalResults)
                    {
                        TotalThresholdSize = -1;
                    }

                    // The count label reads "uploaded" without a search term and "results" with
                    // one.
                    UploadedReceipts = string.IsNullOrEmpty(_currentSearchText) ? $"{Strings.UploadedReceipts} ({_totalCount})" : $"{Strings.Results} ({_totalCount})";
                });
            }

            IsRefreshing = false;
        }

        private void AddAndGroupedReceiptData(List<ReceiptDataDto> list, bool fromChangedLayout = false)
        {
            // A null list does not return here, because null compared with 0 is false; the null
            // checks below handle it.
            if (list?.Count == 0)
            {
                return;
            }

            // The list is rebuilt for the first page (0) or a layout change; otherwise the new
            // items are merged into the current groups.
            if (_paging == 0 || fromChangedLayout)
            {
                // This reset makes the merges below start from empty. After a layout change on a
                // later page, the ungrouped branch therefore finds no first group and builds one
                // new group.
                ReceiptList = new ObservableCollection<ReceiptDataDtoGroup>();
            }

            // Grouping happens only in list mode with the category or claims filter; in grid mode
            // every filter gives one flat group.
            if (!IsGrid && (_currentFilter.DisplayName == Strings.FilterCategory || _currentFilter.DisplayName == Strings.FilterClaims))
            {
                HasGroup = true;
                var groupList = new List<ReceiptDataDtoGroup>();

                if (list != null)
                {
                    foreach (var obj in list)
                    {
                        // Under the category filter the key is the service name, which may be
                        // null. Under the claims filter it is "Attached" or "Unattached",
                        // depending on whether Claims is null.
                        var categoryName = _currentFilter.DisplayName == Strings.FilterCategory ? obj.Service?.Name : obj.Claims == null ? "Unattached" : "Attached";
                        // An item first joins a group made in this batch, then an existing group
                        // in ReceiptList, and only then starts a new group. Names therefore stay
                        // unique across pages.
                        if (groupList.Any(x => x.Name == categoryName))
                        {
                            var group = groupList.First(x => x.Name == categoryName);
                            group.Add(obj);
                        }
                        else if (ReceiptList.Any(x => x.Name == categoryName))
                        {
                            var group = ReceiptList.First(x => x.Name == categoryName);
                            group.Add(obj);
                        }
                        else
                        {
                            var newgroup = new ReceiptDataDtoGroup(categoryName, new ObservableCollection<ReceiptDataDto>() { obj });
                            groupList.Add(newgroup);
                        }
                    }
                }

                //If is not loading more data the list is override for refresh
                if (_paging > 0)
                {
                    // On later pages only the new groups are appended, because items for existing
                    // groups were already added to them above.
                    ReceiptList.AddRange(groupList);
                }
                else
                {
                    ReceiptList = new ObservableCollection<ReceiptDataDtoGroup>(groupList);
                }
            }
            else
            {
                HasGroup = false;

                //If is not loading more data the list is override for refresh
                if (_paging > 0)
                {
                    // Later pages are appended to the first, and only, unnamed group.
                    var currentLastGroup = ReceiptList?.FirstOrDefault();
                    if (currentLastGroup != null)
                    {
                        currentLastGroup?.AddRange(list);
                        return;
                    }
                }

                if (list != null)
                {
                    // The whole list becomes one group with an empty name.
                    ReceiptList = new ObservableCollection<ReceiptDataDtoGroup>(new List<ReceiptDataDtoGroup>() { new ReceiptDataDtoGroup(string.Empty, new ObservableCollection<ReceiptDataDto>(list)) });
                }
            }
        }

        async Task Upload()
        {
            // Each option starts its own media pick; nothing here reloads the list afterwards.
            var result = await Page.DisplayActionSheet(Strings.AddDocument, Strings.CancelMinus, null, Strings.TakePhoto, Strings.PickPhoto, Strings.Documents);
            // Each choice starts its pick; cancelling the sheet does nothing.
            if (result == Strings.TakePhoto)
            {
                await _mediaService.GetMediaAsync(MediaOptions.TakePhoto);
            }
            else if (result == Strings.PickPhoto)
            {
                await _mediaService.GetMediaAsync(MediaOptions.PickPhoto);
            }
            else if (result == Strings.Documents)
            {
                await _mediaService.GetMediaAsync(MediaOptions.PickDocument);
            }
        }

        async Task GoToReceiptDetails(ReceiptDataDto parameter)
        {
            GoToReceiptDetailsCommand.CanRun = false;
            // The property name receipt matches the ReceiptDetailsViewModel constructor parameter.
            await Navigation.PushAsync<ReceiptDetailsViewModel>(new { receipt = parameter });
            GoToReceiptDetailsCommand.CanRun = true;
        }

        private void SearchByLabel(string text)
        {
            // The search text is sent as SearchCriteria on every later page request until another
            // search replaces it.
            _currentSearchText = text;
            ClearReceiptList(); ;
            IsRefreshing = true;
        }

        private void ClearReceiptList()
        {
            // Resetting these four values makes the next load behave as page 0 with nothing
            // counted.
            ReceiptList = new ObservableCollection<ReceiptDataDtoGroup>();
            _paging = 0;
            TotalThresholdSize = 1;
            _totalCount = 0;
        }

        private void CreateFilterList()
        {
            ShowFilterView = true;
            // The order here is the order in which the filter options are listed.
            FilterList = new List<Filter>
            {
                new Filter("FilterAZ", Strings.FilterAZ),
                new Filter("FilterDateAdded", Strings.FilterDateAdded),
                new Filter("FilterCategory", Strings.FilterCategory),
                new Filter("FilterClaims", Strings.FilterClaims),
            };
        }


    }
}
