// Stand-in for the Xamarin.Forms.Extended.InfiniteScrolling package: what InfiniteScrollBehavior
// asks of a list's ItemsSource.
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A collection that can load its next page.
    /// </summary>
    public interface IInfiniteScrollLoader
    {
        /// <summary>
        /// Whether another page may be loaded now.
        /// </summary>
        bool CanLoadMore { get; }

        /// <summary>
        /// Loads the next page and appends it.
        /// </summary>
        Task LoadMoreAsync();
    }
}
