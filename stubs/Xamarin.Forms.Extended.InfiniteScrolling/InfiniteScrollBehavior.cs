// Stand-in for the Xamarin.Forms.Extended.InfiniteScrolling package: loads the next page of a
// ListView's InfiniteScrollCollection when its last row appears.
using System.Collections;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Attached to a ListView, calls LoadMoreAsync on its ItemsSource when the last item
    /// appears and the source CanLoadMore. IsLoadingMore is true while that page loads; while it
    /// is true (also when bound to a busy flag that is set), no page is started.
    /// </summary>
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty = BindableProperty.Create(
            nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.TwoWay);

        private ListView _listView;

        /// <summary>
        /// True while the behavior is loading a page.
        /// </summary>
        public bool IsLoadingMore
        {
            get => (bool)GetValue(IsLoadingMoreProperty);
            set => SetValue(IsLoadingMoreProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            // Behaviors do not inherit the binding context, so bindings on this one use the list's.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListViewBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            bindable.BindingContextChanged -= OnListViewBindingContextChanged;
            BindingContext = null;
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnListViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _listView?.BindingContext;
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (IsLoadingMore)
                return;

            if (!(_listView?.ItemsSource is IList items) || items.Count == 0)
                return;

            if (!Equals(e.Item, items[items.Count - 1]))
                return;

            if (!(items is IInfiniteScrollLoader loader) || !loader.CanLoadMore)
                return;

            IsLoadingMore = true;
            try
            {
                await loader.LoadMoreAsync();
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }
}
