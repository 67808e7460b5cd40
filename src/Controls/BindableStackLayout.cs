using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Stack of views made from ItemTemplate, one per item of ItemsSource and bound to it. The
    /// stack is rebuilt when either property is set and whenever a collection that reports its
    /// changes, such as an ObservableCollection, gains or loses items.
    /// </summary>
    public class BindableStackLayout : StackLayout
    {
        /// <summary>
        /// Only a collection that implements INotifyCollectionChanged is watched; any other shows
        /// its items as they were at the last rebuild.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(BindableStackLayout), null,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((BindableStackLayout)bindable).OnItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(BindableStackLayout), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableStackLayout)bindable).CreateChildren());

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                // Unhooked so a replaced collection no longer rebuilds this stack.
                oldItems.CollectionChanged -= OnItemsChanged;
            }

            if (newItems != null)
            {
                newItems.CollectionChanged += OnItemsChanged;
            }

            CreateChildren();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, even one added item, rebuilds every view from scratch.
            CreateChildren();
        }

        private void CreateChildren()
        {
            Children.Clear();

            // Both are needed, so whichever of the two is set second triggers the first build.
            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                // The template must create a View; a template that makes a cell fails this cast.
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
