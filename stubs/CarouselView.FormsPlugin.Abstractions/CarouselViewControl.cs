// Stand-in for CarouselViewControl of the CarouselView.FormsPlugin package: a row of pages,
// one shown at a time, without a renderer. It keeps the page at Position built from
// ItemTemplate (CurrentView), so a text phone can show it and move between pages.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>The direction the pages are laid out and swiped in.</summary>
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>Shows one item of ItemsSource at a time, the one at Position.</summary>
    public class CarouselViewControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
            propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).UpdateCurrentView(true));

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).UpdateCurrentView());

        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl),
            CarouselViewOrientation.Horizontal);

        public static readonly BindableProperty InterPageSpacingProperty = BindableProperty.Create(
            nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0);

        static readonly BindablePropertyKey CurrentViewPropertyKey = BindableProperty.CreateReadOnly(
            nameof(CurrentView), typeof(View), typeof(CarouselViewControl), null);

        public static readonly BindableProperty CurrentViewProperty = CurrentViewPropertyKey.BindableProperty;

        /// <summary>The items, one page each.</summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The template (or selector) that builds a page from an item.</summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>Index of the page shown; two-way by default.</summary>
        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public CarouselViewOrientation Orientation
        {
            get => (CarouselViewOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>Space between pages, in device units.</summary>
        public int InterPageSpacing
        {
            get => (int)GetValue(InterPageSpacingProperty);
            set => SetValue(InterPageSpacingProperty, value);
        }

        /// <summary>The page shown: ItemTemplate applied to the item at Position, or null when there is none.</summary>
        public View CurrentView => (View)GetValue(CurrentViewProperty);

        /// <summary>The item at Position, or null.</summary>
        public object CurrentItem => ItemAt(Position);

        /// <summary>Number of items in ItemsSource.</summary>
        public int Count
        {
            get
            {
                var count = 0;
                if (ItemsSource != null)
                {
                    foreach (var _ in ItemsSource)
                        count++;
                }
                return count;
            }
        }

        /// <summary>Swipes to the next page, if there is one; returns whether it moved.</summary>
        public bool MoveNext()
        {
            if (Position + 1 >= Count)
                return false;
            Position++;
            return true;
        }

        /// <summary>Swipes to the previous page, if there is one; returns whether it moved.</summary>
        public bool MovePrevious()
        {
            if (Position <= 0)
                return false;
            Position--;
            return true;
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= carousel.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += carousel.OnCollectionChanged;
            carousel.UpdateCurrentView(true);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateCurrentView();

        object ItemAt(int index)
        {
            if (ItemsSource == null || index < 0)
                return null;
            var i = 0;
            foreach (var item in ItemsSource)
            {
                if (i++ == index)
                    return item;
            }
            return null;
        }

        /// <summary>Builds the page for the item at Position, unless it is already shown.</summary>
        void UpdateCurrentView(bool templateChanged = false)
        {
            var item = ItemAt(Position);
            var old = CurrentView;
            if (!templateChanged && old != null && item != null && ReferenceEquals(old.BindingContext, item))
                return;

            View view = null;
            var template = ItemTemplate;
            if (item != null && template != null)
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, this);
                view = template?.CreateContent() as View;
                if (view != null)
                {
                    view.Parent = this;
                    view.BindingContext = item;
                }
            }
            if (old != null)
                old.Parent = null;
            SetValue(CurrentViewPropertyKey, view);
        }
    }
}
