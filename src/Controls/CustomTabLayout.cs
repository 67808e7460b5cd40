/*
 * Stacks three children vertically with no spacing: a grid that holds every tab page in its single
 * cell, a one-unit line, and a grid of equal-width buttons. Each TabChild added to Tabs, as XAML
 * children are through the content property, gets its page placed in the page grid. Its button
 * goes in the column that matches its position in Tabs. ShowSelected makes only the selected page
 * visible and colours the buttons. On a real index change it also calls Hide and Show on the pages
 * that are TabChildContentView.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Tabbed screen: the TabChild elements written inside it are its tabs. Only the page of the
    /// tab at SelectedIndex is shown, above a line in LineColor and a bar of TabHeight holding one
    /// button per tab in the order written. Tapping a button selects its tab.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class CustomTabLayout : StackLayout
    {
        /// <summary>
        /// All pages share cell 0,0, so only IsVisible decides which page is seen.
        /// </summary>
        private readonly Grid _pages;
        private readonly BoxView _line;
        private readonly Grid _tabBar;

        /// <summary>
        /// Two-way, so a tap writes the new index back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(CustomTabLayout), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomTabLayout)bindable).ShowSelected((int)oldValue));

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
            nameof(LineColor), typeof(Color), typeof(CustomTabLayout), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomTabLayout)bindable)._line.Color = (Color)newValue);

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        /// <summary>
        /// Sets the bar's height request directly. The -1 default never runs this callback, so the
        /// bar sizes itself until a value is set.
        /// </summary>
        public static readonly BindableProperty TabHeightProperty = BindableProperty.Create(
            nameof(TabHeight), typeof(double), typeof(CustomTabLayout), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomTabLayout)bindable)._tabBar.HeightRequest = (double)newValue);

        public double TabHeight
        {
            get => (double)GetValue(TabHeightProperty);
            set => SetValue(TabHeightProperty, value);
        }

        public ObservableCollection<TabChild> Tabs { get; } = new ObservableCollection<TabChild>();

        public CustomTabLayout()
        {
            Spacing = 0;

            _pages = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _line = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _tabBar = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Added in this order, the pages fill the space above the line and the button bar sits
            // at the bottom.
            Children.Add(_pages);
            Children.Add(_line);
            Children.Add(_tabBar);

            Tabs.CollectionChanged += OnTabsChanged;
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for removals and resets, so in those cases the loop adds nothing
            // and only the repaint below runs.
            foreach (TabChild tab in e.NewItems ?? new TabChild[0])
            {
                // The tab's position in Tabs picks its button's column. ShowSelected pairs Tabs[i]
                // with button child i, and these match as long as tabs are appended in order, as
                // they are when written in XAML.
                var index = Tabs.IndexOf(tab);
                _pages.Children.Add(tab);
                _tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                _tabBar.Children.Add(CreateTabButton(tab, index), index, 0);
                // Icon paths and the selected colour are copied in ShowSelected rather than bound,
                // so a change to them needs a repaint. Passing SelectedIndex as the previous index
                // repaints without calling Show or Hide.
                tab.PropertyChanged += (s, args) =>
                {
                    if (args.PropertyName == nameof(TabChild.ImageRight)
                        || args.PropertyName == nameof(TabChild.SelectedImageRight)
                        || args.PropertyName == nameof(TabChild.SelectedTextColor))
                    {
                        ShowSelected(SelectedIndex);
                    }
                };
            }

            // Also a repaint only. It hides the pages of newly added tabs that are not selected;
            // with the default index of 0, the first tab's page is the one shown.
            ShowSelected(SelectedIndex);
        }

        private View CreateTabButton(TabChild tab, int index)
        {
            var icon = new SvgView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Size, caption and screen-reader name are bound to the tab, so they follow it without
            // any help from ShowSelected.
            icon.SetBinding(WidthRequestProperty, new Binding(nameof(TabChild.ImageRightWidth), source: tab));
            icon.SetBinding(HeightRequestProperty, new Binding(nameof(TabChild.ImageRightHeight), source: tab));

            var caption = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            caption.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall1");
            caption.SetBinding(Label.TextProperty, new Binding(nameof(TabChild.SubText), source: tab));

            var button = new StackLayout
            {
                Spacing = 2,
                Padding = new Thickness(0, 5),
                VerticalOptions = LayoutOptions.Center,
                Children = { icon, caption }
            };
            AutomationProperties.SetIsInAccessibleTree(button, true);
            button.SetBinding(AutomationProperties.NameProperty, new Binding(nameof(TabChild.SubText), source: tab));

            var tap = new TapGestureRecognizer();
            // index is fixed when the button is made. A tap writes it through the two-way
            // SelectedIndex, whose callback passes the old value in as previousIndex.
            tap.Tapped += (sender, e) => SelectedIndex = index;
            button.GestureRecognizers.Add(tap);

            return button;
        }

        /// <summary>
        /// Shows the selected tab's page, colours the buttons, and lets a TabChildContentView page
        /// know it was left or selected.
        /// </summary>
        private void ShowSelected(int previousIndex)
        {
            // Stops at the shorter of Tabs and the buttons, so it never indexes a button that is
            // not there yet.
            for (var i = 0; i < Tabs.Count && i < _tabBar.Children.Count; i++)
            {
                var tab = Tabs[i];
                var isSelected = i == SelectedIndex;
                // Every unselected button uses the same fixed secondary grey. Only the selected
                // button uses its tab's own SelectedTextColor.
                var color = isSelected ? tab.SelectedTextColor : Colors.SynevanFontColorSecondaryGrey;
                var button = (StackLayout)_tabBar.Children[i];

                tab.IsVisible = isSelected;
                ((SvgView)button.Children[0]).IconFilePath = isSelected ? tab.SelectedImageRight : tab.ImageRight;
                ((SvgView)button.Children[0]).ImageColor = color;
                ((Label)button.Children[1]).TextColor = color;
            }

            // Example: with three tabs, moving from 0 to 2 calls Hide on tab 0's content and Show
            // on tab 2's content. A repaint where previousIndex equals SelectedIndex calls
            // neither.
            if (previousIndex != SelectedIndex)
            {
                // The range checks skip a call when the index is outside Tabs. For example, a
                // SelectedIndex of 5 with three tabs hides every page and calls Show on nothing.
                if (previousIndex >= 0 && previousIndex < Tabs.Count && Tabs[previousIndex].Content is TabChildContentView left)
                {
                    left.Hide();
                }

                if (SelectedIndex >= 0 && SelectedIndex < Tabs.Count && Tabs[SelectedIndex].Content is TabChildContentView selected)
                {
                    selected.Show();
                }
            }
        }
    }
}
