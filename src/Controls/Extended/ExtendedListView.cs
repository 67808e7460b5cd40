/*
 * Keeps the header in step with whether ItemsSource has any items. The property-changing and
 * property-changed overrides move the collection-change handler from the old source to the new
 * one. Each change to ItemsSource, EmptyText or the items re-runs ShowEmptyText. The single label
 * instance is put in as the Header or taken out again.
 */
using System.Collections.Specialized;
using Xamarin.Forms;

namespace EvroRa.Controls.Extended
{
    /// <summary>
    /// List that says EmptyText, in EmptyTextColor, as its header while ItemsSource has no items,
    /// and has a Padding for the platform to keep around its rows.
    /// </summary>
    public class ExtendedListView : ListView
    {
        private readonly Label _emptyLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(20)
        };

        public static readonly BindableProperty EmptyTextProperty = BindableProperty.Create(
            nameof(EmptyText), typeof(string), typeof(ExtendedListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedListView)bindable).ShowEmptyText());

        public string EmptyText
        {
            get => (string)GetValue(EmptyTextProperty);
            set => SetValue(EmptyTextProperty, value);
        }

        public static readonly BindableProperty EmptyTextColorProperty = BindableProperty.Create(
            nameof(EmptyTextColor), typeof(Color), typeof(ExtendedListView), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedListView)bindable)._emptyLabel.TextColor = (Color)newValue);

        public Color EmptyTextColor
        {
            get => (Color)GetValue(EmptyTextColorProperty);
            set => SetValue(EmptyTextColorProperty, value);
        }

        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(
            nameof(Padding), typeof(Thickness), typeof(ExtendedListView), default(Thickness));

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <summary>
        /// Runs before ItemsSource is replaced, while it still holds the old collection. Removing
        /// the handler here means changes to a collection that is no longer shown do not touch this
        /// list.
        /// </summary>
        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            if (propertyName == ItemsSourceProperty.PropertyName && ItemsSource is INotifyCollectionChanged items)
            {
                items.CollectionChanged -= OnItemsChanged;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ItemsSourceProperty.PropertyName)
            {
                if (ItemsSource is INotifyCollectionChanged items)
                {
                    // A source that does not raise collection changes is checked again only when
                    // ItemsSource or EmptyText is set again.
                    items.CollectionChanged += OnItemsChanged;
                }

                ShowEmptyText();
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowEmptyText();
        }

        /// <summary>
        /// No ItemsSource counts as empty; no EmptyText leaves the header off.
        /// </summary>
        private void ShowEmptyText()
        {
            // MoveNext on a fresh enumerator tells whether there is at least one item, without
            // counting them. Example: an empty ObservableCollection with EmptyText set shows the
            // label. Adding an item raises CollectionChanged, MoveNext returns true, and Header
            // goes back to null.
            var isEmpty = ItemsSource == null || !ItemsSource.GetEnumerator().MoveNext();

            if (isEmpty && !string.IsNullOrEmpty(EmptyText))
            {
                _emptyLabel.Text = EmptyText;
                Header = _emptyLabel;
            }
            else
            {
                Header = null;
            }
        }
    }
}
