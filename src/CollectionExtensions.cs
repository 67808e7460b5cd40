using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvroRa
{
    /// <summary>
    /// Collection helpers used across the app's view models and views.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// A new observable collection holding the items in order.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }

        /// <summary>
        /// Appends the items in order; each one raises its own change notification.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// The number of items in an untyped sequence, such as a bound ItemsSource.
        /// </summary>
        public static int GetCount(this IEnumerable items)
        {
            return items.Cast<object>().Count();
        }

        /// <summary>
        /// The item at the position in an untyped sequence.
        /// </summary>
        public static object GetItem(this IEnumerable items, int index)
        {
            return items.Cast<object>().ElementAt(index);
        }
    }
}
