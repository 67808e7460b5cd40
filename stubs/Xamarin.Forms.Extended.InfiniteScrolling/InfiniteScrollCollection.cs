// Stand-in for the Xamarin.Forms.Extended.InfiniteScrolling package: a collection that loads
// itself page by page.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An ObservableCollection that appends the next page, got from OnLoadMore, on each
    /// LoadMoreAsync.
    /// </summary>
    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        private bool _isLoadingMore;

        public InfiniteScrollCollection()
        {
        }

        public InfiniteScrollCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Gets the next page; what it returns is appended.
        /// </summary>
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        /// <summary>
        /// Says whether another page may be loaded; without it, one may while OnLoadMore is set.
        /// </summary>
        public Func<bool> OnCanLoadMore { get; set; }

        /// <summary>
        /// Runs after a page has been appended.
        /// </summary>
        public Action OnAfterLoadMore { get; set; }

        /// <summary>
        /// Whether another page may be loaded now: not while one is loading, and as
        /// OnCanLoadMore says.
        /// </summary>
        public bool CanLoadMore => !IsLoadingMore && OnLoadMore != null && (OnCanLoadMore?.Invoke() ?? true);

        /// <summary>
        /// True while a page is loading.
        /// </summary>
        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            private set
            {
                if (_isLoadingMore == value)
                    return;
                _isLoadingMore = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoadingMore)));
            }
        }

        /// <summary>
        /// Loads the next page through OnLoadMore, appends its items, then runs OnAfterLoadMore.
        /// It does not ask OnCanLoadMore (callers and InfiniteScrollBehavior check CanLoadMore);
        /// a call while a page is loading does nothing. A failure of OnLoadMore reaches the caller.
        /// </summary>
        public async Task LoadMoreAsync()
        {
            if (IsLoadingMore || OnLoadMore == null)
                return;

            IsLoadingMore = true;
            try
            {
                var items = await OnLoadMore();
                if (items != null)
                {
                    foreach (var item in items)
                        Add(item);
                }
            }
            finally
            {
                IsLoadingMore = false;
            }

            OnAfterLoadMore?.Invoke();
        }
    }
}
