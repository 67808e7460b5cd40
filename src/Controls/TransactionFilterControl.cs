/*
 * A one-row Grid that shows one tab per account plus a search icon, and reports which tab was
 * picked. Assigning AccountNamesList drives everything: OnPropertyChanged clears the grid and, for
 * a non-empty list, calls GenerateTabbar to rebuild it. Tapping a tab stack greys out every tab,
 * highlights the tapped one and writes its index into SelectedTab, which flows back to the
 * binding. Tapping the search icon runs TransactionSearchCommand when it allows running.
 * ShowSearchOnly is read only during a rebuild, so it must be set before the list for it to take
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Point = System.Drawing.Point;
using Rectangle = Xamarin.Forms.Rectangle;

namespace EvroRa.Controls
{
    public class TransactionFilterControl : Grid
    {
        /// <summary>
        /// Written by tab taps and pushed back through the two-way binding; setting it from outside
        /// does not recolour any tab, since no handler reacts to it.
        /// </summary>
        public static readonly BindableProperty SelectedTabProperty = BindableProperty.Create(
            propertyName: "SelectedTab",
            returnType: typeof(int),
            declaringType: typeof(TransactionFilterControl),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay);
        public int SelectedTab
        {
            get { return ((int)GetValue(SelectedTabProperty)); }
            set { SetValue(SelectedTabProperty, value); }
        }
        public static readonly BindableProperty ShowSearchOnlyProperty = BindableProperty.Create(
            propertyName: "ShowSearchOnly",
            returnType: typeof(bool),
            declaringType: typeof(TransactionFilterControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);
        public bool ShowSearchOnly
        {
            get { return ((bool)GetValue(ShowSearchOnlyProperty)); }
            set { SetValue(ShowSearchOnlyProperty, value); }
        }

        /// <summary>
        /// A change to this list is the only thing that rebuilds the tabs (see OnPropertyChanged).
        /// </summary>
        public static readonly BindableProperty AccountNamesListProperty = BindableProperty.Create(
          propertyName: "AccountNamesList",
          returnType: typeof(List<AccountOverviewDTO>),
          declaringType: typeof(TransactionFilterControl),
          defaultValue: null,
          defaultBindingMode: BindingMode.TwoWay);

        public List<AccountOverviewDTO> AccountNamesList
        {
            get { return (List<AccountOverviewDTO>)GetValue(AccountNamesListProperty); }
            set { SetValue(AccountNamesListProperty, value); }
        }
        public static readonly BindableProperty TransactionSearchCommandProperty = BindableProperty.Create(
            propertyName: "TransactionSearchCommand",
            returnType: typeof(RelayCommand),
            declaringType: typeof(TransactionFilterControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);
        public RelayCommand TransactionSearchCommand
        {
            get { return ((RelayCommand)GetValue(TransactionSearchCommandProperty)); }
            set { SetValue(TransactionSearchCommandProperty, value); }
        }
        public TransactionFilterControl()
        {
            HeightRequest = 60;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
        }
        /// <summary>
        /// Expects a non-null AccountNamesList and an empty grid, which OnPropertyChanged
        /// guarantees; a second direct call would add columns and children again.
        /// </summary>
        public void GenerateTabbar()
        {

            var accountsCount = AccountNamesList.Count();
            // Tabs appear only with more than one account and when not in search-only mode;
            // otherwise just the search icon is added.
            if (!ShowSearchOnly && accountsCount > 1)
            {
                var index = 0;
                foreach (var account in AccountNamesList)
                {
                    // The first tab starts selected with black text and a black underline, while
                    // the rest get grey text and a transparent underline. The index is stored as a
                    // string in StyleId and parsed back on tap.
                    var label = TabLabel(
                        text: account.AccountName,
                        color: index == 0 ? Color.Black : Color.Gray,
                        index: index.ToString());

                    var line = index == 0 ? SelectedLine(color: Color.Black) : SelectedLine(color: Color.Transparent);
                    var stack = TabView(label, line);
                    // Each tab takes an equal star share of the width that the search column
                    // leaves.
                    ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    Children.Add(stack, index, 0);
                    index++;
                }
            }
            var searchContentView = new ContentView
            {
                Padding = new Thickness(0, 0, 15, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var search = new SvgView
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IconFilePath = SVGPath.SearchIcon,
            };
            // Exposes the icon to screen readers under the localized search title.
            AutomationProperties.SetIsInAccessibleTree(search, true);
            AutomationProperties.SetName(search, Strings.SearchTitle);
            searchContentView.Content = search;
            var searchTap = new TapGestureRecognizer();
            searchTap.Tapped += TapGestureRecognizer_Tapped;
            search.GestureRecognizers.Add(searchTap);

            // In search-only mode the icon goes into the grid's first cell and no column
            // definition is added.
            if (ShowSearchOnly)
            {
                Children.Add(searchContentView);
                return;
            }

            // With three accounts, columns 0 to 2 hold tabs, this Auto column becomes index 3, and
            // accountsCount places the search icon there.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            Children.Add(searchContentView, accountsCount, 0);
        }

        ExtendedLabel TabLabel(string text, Color color, string index)
        {
            var label = new ExtendedLabel
            {
                FontFamily = Fonts.FrutigerBold,
                Text = text,
                HeightRequest = 55,
                FontSize = (double)FontSizes.FontSizeSmall2,
                TextColor = color,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                StyleId = index,
                AccessibilityTraits = "tabs"

            };
            return label;
        }
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (TransactionSearchCommand.CanRun)
            {
                TransactionSearchCommand.Execute(null);
            }
        }
        /// <summary>
        /// The bottom bar under a tab: black marks the selected tab, transparent hides it on the
        /// others.
        /// </summary>
        BoxView SelectedLine(Color color)
        {
            var line = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 5,
                BackgroundColor = color

            };
            return line;
        }

        /// <summary>
        /// Stacks the label above its underline and attaches the tap handler that switches the
        /// selection.
        /// </summary>
        StackLayout TabView(ExtendedLabel label, BoxView boxView)
        {
            var mainStack = new StackLayout
            {
                Padding = new Thickness(0, 5, 10, 0),
            };

            mainStack.Children.Add(label);
            mainStack.Children.Add(boxView);
            var tapped = new TapGestureRecognizer();
            tapped.Tapped += (sender, e) =>
            {
                // The sender is the StackLayout the recognizer was attached to.
                var tappedStack = sender as StackLayout;
                // Matching on the tapped stack's type picks out every tab stack and leaves out the
                // search ContentView. All tabs are reset first, then only the tapped one is
                // highlighted.
                var stackLayouts = Children.Where(x => x.GetType().Equals(tappedStack.GetType())).ToList();
                foreach (var stack in stackLayouts.OfType<StackLayout>())
                {
                    var box = stack.Children.OfType<BoxView>().FirstOrDefault();
                    box.BackgroundColor = Color.Transparent;

                    var tabLabel = stack.Children.OfType<ExtendedLabel>().FirstOrDefault();
                    tabLabel.TextColor = Color.Gray;
                }
                var selectedLine = tappedStack.Children.OfType<BoxView>().FirstOrDefault();
                selectedLine.BackgroundColor = Color.Black;

                var selectedLabel = tappedStack.Children.OfType<ExtendedLabel>().FirstOrDefault();
                selectedLabel.TextColor = Color.Black;
                // For example, a StyleId of "2" sets SelectedTab to 2, which the TwoWay mode sends
                // back to the bound source.
                SelectedTab = int.Parse(selectedLabel.StyleId);
            };


            mainStack.GestureRecognizers.Add(tapped);

            return mainStack;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Clearing both children and column definitions before the rebuild stops stale tabs
            // and columns from piling up. A null or empty list leaves the control empty.
            if (propertyName == nameof(AccountNamesList))
            {
                Children.Clear();
                ColumnDefinitions.Clear();
                if (AccountNamesList?.Count > 0)
                {
                    GenerateTabbar();
                }
            }
        }
    }
}
