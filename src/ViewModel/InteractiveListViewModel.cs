/*
 * Base for list screens that holds a bound collection and a selected item, and turns a selection
 * into a navigation step. Assigning List recomputes IsListEnabled and IsTextEnabled, so exactly
 * one of the list or the empty-list text is enabled. Picking a non-default item runs
 * ListItemSelectedCommand. That command broadcasts the item through MessagingCenter, then pushes
 * the detail view model or pops back, depending on the flag given to the constructor.
 * RefreshCommand broadcasts a refresh message and awaits the optional OnRefreshing delegate. Init
 * shows the main loader around OnInit when the list starts empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Logging;
using EvroRa.Model.Navigatable;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public abstract class InteractiveListViewModel<ListItemType, ListItemViewModelType> : AppViewModel
        where ListItemViewModelType : AppViewModel
    {
        private string _emptyListMessage;
        private bool _isRefreshing;
        private ListItemType _selectedItem;
        private bool _itemSelectionShowsDetail;
        private bool _isTextEnabled;
        private bool _isListEnabled;
        private bool _canEdit = true;

        public string EmptyListMessage
        {
            get => _emptyListMessage;
            set => SetProperty(ref _emptyListMessage, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ObservableCollection<ListItemType> List
        {
            get => _list;
            set
            {
                SetProperty(ref _list, value);

                // Only reassigning List updates these flags; adding to or clearing the current
                // collection leaves them unchanged. The setter expects a non-null collection,
                // since Any is called on it directly.
                IsListEnabled = _list.Any();

                IsTextEnabled = !IsListEnabled;
            }
        }

        public ListItemType SelectedItem
        {
            get => _selectedItem;

            set
            {
                SetProperty(ref _selectedItem, value);

                // Setting the default value (null for reference types) only stores it, so a view
                // can clear its selection without navigating. While an earlier selection is still
                // navigating, CanRun is false and the new selection is stored but not acted on.
                if (!EqualityComparer<ListItemType>.Default.Equals(_selectedItem, default(ListItemType)) && ListItemSelectedCommand.CanRun)
                {
                    ListItemSelectedCommand.Execute(_selectedItem);
                }
            }
        }

        public bool ItemSelectionShowsDetail
        {
            get => _itemSelectionShowsDetail;
            set => SetProperty(ref _itemSelectionShowsDetail, value);
        }

        public bool IsTextEnabled
        {
            get => _isTextEnabled;
            set => SetProperty(ref _isTextEnabled, value);
        }

        public bool IsListEnabled
        {
            get => _isListEnabled;
            set => SetProperty(ref _isListEnabled, value);
        }

        /// <summary>
        /// Whether the Add bar under the list is shown; true unless the screen turns adding off.
        /// </summary>
        public bool CanEdit
        {
            get => _canEdit;
            set => SetProperty(ref _canEdit, value);
        }

        public RelayCommand<ListItemType> ListItemSelectedCommand { get; set; }

        /// <summary>
        /// The command stays disabled across the whole await, so repeated taps can't start a second
        /// push or pop. Subscribers to "selectedItem" receive the item before navigation starts.
        /// </summary>
        protected async Task Selected(ListItemType selectedItem, bool selectionShowsDetail)
        {
            ListItemSelectedCommand.CanRun = false;
            MessagingCenter.Send<AppViewModel, ListItemType>(this, "selectedItem", selectedItem);

            if (selectionShowsDetail)
            {
                await Navigation.PushAsync<ListItemViewModelType>(new NavigatableParameter<ListItemType>(selectedItem));
            }
            else
            {
                await Navigation.PopAsync();
            }

            ListItemSelectedCommand.CanRun = true;
        }

        public RelayCommand<ListItemType> AddElementCommand { get; private set; }

        /// <summary>
        /// Pushes ListItemViewModelType with no parameter, unlike Selected, which passes the item.
        /// The command is disabled across WaitAnimation and the push, so repeated taps are ignored.
        /// </summary>
        protected async Task AddElement(ListItemType selectedItem)
        {
            AddElementCommand.CanRun = false;

            await WaitAnimation();

            await Navigation.PushAsync<ListItemViewModelType>();

            AddElementCommand.CanRun = true;
        }

        public RelayCommand RefreshCommand { get; private set; }

        public Func<Task> OnRefreshing { get; set; }

        private ObservableCollection<ListItemType> _list = new ObservableCollection<ListItemType>();

        /// <summary>
        /// The selection command captures selectionShowsDetail here. Changing
        /// ItemSelectionShowsDetail later does not change whether a selection pushes or pops.
        /// </summary>
        protected InteractiveListViewModel(bool selectionShowsDetail)
        {
            ItemSelectionShowsDetail = selectionShowsDetail;

            AddElementCommand =
                new RelayCommand<ListItemType>(async arg => await AddElement(arg));

            ListItemSelectedCommand =
                new RelayCommand<ListItemType>(async arg => await Selected(arg, selectionShowsDetail));

            RefreshCommand =
                new RelayCommand
                (
                    async () =>
                    {
                        // Ignores a second refresh while one is running. The finally block resets
                        // both flags even when OnRefreshing throws, so the spinner stops and
                        // refresh can run again.
                        if (!RefreshCommand.CanRun)
                        {
                            return;
                        }

                        IsRefreshing = true;
                        RefreshCommand.CanRun = false;
                        try
                        {
                            // The broadcast is sent even when no OnRefreshing delegate is set.
                            MessagingCenter.Send<AppViewModel>(this, "shouldRefreshPrefilledData");
                            if (OnRefreshing != null)
                            {
                                await OnRefreshing();
                            }
                        }
                        finally
                        {
                            IsRefreshing = false;
                            RefreshCommand.CanRun = true;
                        }
               }
               ); 
        }

        /// <summary>
        /// Hook for subclasses to load their data; Init awaits it between raising and clearing the
        /// loader.
        /// </summary>
        public virtual Task OnInit()
        {
            return Task.CompletedTask;
        }

        public override async Task Init()
        {
            // The OR keeps a loader that was already requested, and a list that already has items
            // skips the loader. After OnInit returns, the loader is set to false whatever it was
            // before.
            ShowMainLoader |= !List.Any();
            
            await OnInit();

            ShowMainLoader = false;
        }
    }
}
