/*
 * Builds a one-row grid of three equal-width tab columns, then an auto-width search column, and
 * keeps the tab colours in step with SelectedIndex. A tap on a tab writes that tab's column number
 * into SelectedIndex. The change callback then repaints through ShowSelected. A tap on the search
 * icon only forwards to SearchCommand. ShowSelected finds tabs by their child position in the
 * grid, so the three tabs must be added before the search cell.
 */
using EvroRa.Common;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Filter bar of the claim list: three tabs, All, Action Required and Not Submitted, which set
    /// SelectedIndex to 0, 1 and 2, then a search icon that runs SearchCommand.
    /// </summary>
    public class ClaimFilterControl : ContentView
    {
        private readonly Grid _grid;

        /// <summary>
        /// The change callback runs only when the value actually changes, so the default of 0
        /// paints nothing by itself. A value outside 0 to 2 leaves every tab gray with no line.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(ClaimFilterControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ClaimFilterControl)bindable).ShowSelected());

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Run with a null parameter when the search icon is tapped, only while CanRun allows it.
        /// </summary>
        public RelayCommand SearchCommand { get; set; }

        public ClaimFilterControl()
        {
            _grid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var names = new[]
            {
                Strings.AllClaimsFilterButtonText,
                Strings.ActionRequiredClaimsFilterButtonText,
                Strings.NotSubmittedClaimStatus
            };

            // Column i and grid child i both belong to names[i]. A fourth name would add a fourth
            // tab, and ShowSelected would still reach it through ColumnDefinitions.Count - 1.
            for (var index = 0; index < names.Length; index++)
            {
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                _grid.Children.Add(CreateTab(names[index], index), index, 0);
            }

            var search = new SvgView
            {
                HeightRequest = 18,
                WidthRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IconFilePath = SVGPath.SearchIcon
            };
            // The icon has no visible text, so it is put in the accessibility tree and given the
            // search title as its spoken name.
            AutomationProperties.SetIsInAccessibleTree(search, true);
            AutomationProperties.SetName(search, Strings.SearchTitle);

            var searchTap = new TapGestureRecognizer();
            searchTap.Tapped += (sender, e) =>
            {
                // With a null SearchCommand the tap does nothing, and a command whose CanRun is
                // false is skipped as well.
                if (SearchCommand != null && SearchCommand.CanRun)
                {
                    SearchCommand.Execute(null);
                }
            };
            search.GestureRecognizers.Add(searchTap);

            // This column is added after the tab loop so that the search cell is always the last
            // column, which is the one ShowSelected leaves out.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.Children.Add(new ContentView { Padding = new Thickness(0, 0, 15, 0), Content = search }, names.Length, 0);

            Content = _grid;
            // Paints the starting selection, because no change callback has run yet for the
            // default index.
            ShowSelected();
        }

        private StackLayout CreateTab(string text, int index)
        {
            var label = new ExtendedLabel
            {
                FontFamily = Fonts.FrutigerBold,
                Text = text,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                AccessibilityTraits = "tabs"
            };
            // Set as a dynamic resource, so the tab text follows later changes to the
            // FontSizeSmall2 resource.
            label.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall2");

            // The label comes first and the underline BoxView second, because ShowSelected casts
            // Children[0] and Children[1] in this order. The 5-unit BoxView sits at the bottom and
            // becomes the selection line.
            var tab = new StackLayout
            {
                Padding = new Thickness(0, 5, 10, 0),
                Children =
                {
                    label,
                    new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        HeightRequest = 5
                    }
                }
            };

            var tap = new TapGestureRecognizer();
            // index is this call's own parameter, so each tab's handler keeps its own column
            // number. The two-way binding carries the tap to the bound source. Tapping the tab
            // that is already selected sets the same value and triggers no repaint.
            tap.Tapped += (sender, e) => SelectedIndex = index;
            tab.GestureRecognizers.Add(tap);

            return tab;
        }

        /// <summary>
        /// The selected tab gets black text over a black line; the others gray text and no line.
        /// </summary>
        private void ShowSelected()
        {
            // Stops one short of the column count to skip the search column. With three tabs it
            // visits children 0, 1 and 2.
            for (var index = 0; index < _grid.ColumnDefinitions.Count - 1; index++)
            {
                var tab = (StackLayout)_grid.Children[index];
                var isSelected = index == SelectedIndex;

                ((ExtendedLabel)tab.Children[0]).TextColor = isSelected ? Color.Black : Color.Gray;
                ((BoxView)tab.Children[1]).BackgroundColor = isSelected ? Color.Black : Color.Transparent;
            }
        }
    }
}
