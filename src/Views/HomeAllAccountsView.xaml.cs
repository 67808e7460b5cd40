/*
 * Builds, once, a tappable row for each account in the bound Carousel's overview list.
 * OnBindingContextChanged reads that list, formats each balance as currency and passes the name,
 * amount and status to InitView, which returns a bordered frame holding a two-column grid. Each
 * row gets a tap recognizer whose command parameter is the row's index. Tapping a row sets the
 * dashboard view model's Position to that index plus one.
 */
using EvroRa.DTO;
using EvroRa.Resources;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Globalization;

namespace EvroRa.Views
{
    public partial class HomeAllAccountsView
    {
        /// <summary>
        /// Holds every tap recognizer attached to a row, in row order; the shown code only ever
        /// adds to it.
        /// </summary>
        private readonly List<TapGestureRecognizer> DynamicViewList;
        private bool isLoaded;
        private Carousel carousel;
        public HomeAllAccountsView()
        {
            InitializeComponent();
            DynamicViewList = new List<TapGestureRecognizer>();
            isLoaded = false;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Rows are built only once, from the first carousel with a loaded account list; a later
            // binding context change keeps those rows instead of adding duplicates.
            if (isLoaded)
            {
                return;
            }

            // If the binding context is not a Carousel, or its list is null, nothing is built and
            // isLoaded stays false, so a later binding context can still build the rows.
            carousel = BindingContext as Carousel;
            if (carousel?.AccountOverviewList != null)
            {
                // Three or fewer accounts hide the scroll indicator. An empty list adds no rows
                // but still sets isLoaded to true.
                if (carousel?.AccountOverviewList.Count <= 3)
                {
                    scrollIndicator.IsVisible = false;
                }
                var index = 0;
                foreach (var accountOverview in carousel.AccountOverviewList)
                {
                    var text = accountOverview.AccountName;
                    // An account with a linked account shows its total value instead of its own
                    // balance.
                    var balance = accountOverview.HasLinkedAccount ? accountOverview.TotalAccountValue : accountOverview.AccountBalance;
                    // The fixed en-US culture renders amounts like "$1,234.50" whatever the device
                    // culture is.
                    var amount = string.Format(new CultureInfo("en-US"), "{0:C}", balance);
                    var view = InitView(text, amount, accountOverview.GetStatusDescription());
                    // The index comes from CommandParameter rather than a captured variable, so
                    // each row passes its own value: row 0 sets Position 1, and row 2 sets
                    // Position 3.
                    var cmdTapGestureRecognizer = new Command<int>((tappedIndex) =>
                    {
                        carousel.DashboardViewModel.Position = tappedIndex + 1;
                    });
                    var tapGestureRecognizer = new TapGestureRecognizer
                    {
                        Command = cmdTapGestureRecognizer,
                        NumberOfTapsRequired = 1,
                        CommandParameter = index,
                    };
                    view.GestureRecognizers.Add(tapGestureRecognizer);
                    DynamicViewList.Add(tapGestureRecognizer);
                    StackLayout.Children.Add(view);
                    index++;
                }
                isLoaded = true;
            }
        }

        /// <summary>
        /// Splits the name at the first word that contains a slash. Words before it form the first
        /// line; that word and every later one form the second. For example, "Savings Joint/Trust
        /// Account" becomes "Savings\n Joint/Trust Account", and the second line keeps its leading
        /// space. A name with no slash is kept exactly as given.
        /// </summary>
        private static Frame InitView(string text, string amount, string accountStatus)
        {
            var words = text.Split(' ');
            var firstLine = string.Empty;
            var secondLine = string.Empty;
            var slashFound = false;
            foreach (var word in words)
            {
                slashFound |= word.Contains("/");
                if (slashFound)
                {
                    secondLine += " " + word;
                }
                else
                {
                    firstLine += " " + word;
                }
            }
            if (slashFound)
            {
                text = (firstLine + "\n" + secondLine).TrimStart();
            }
            var frame = new Frame
            {
                HeightRequest = 50,
                CornerRadius = 7,
                Padding = new Thickness(30, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                BorderColor = Colors.SynevanBorderColorGrey,
                HasShadow = false,
            };
            // The 6:4 star widths give the description 60% of the row and the amount 40%.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(6, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(4, GridUnitType.Star)
                    }
                }
            };
            // With NoWrap, only the explicit line breaks split the text: one or two name lines,
            // then the status in parentheses, within the five-line limit.
            var labelDescription = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? FontSizes.FontSizeMedium1 : FontSizes.FontSizeSmall2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Text = $"{text}\n({accountStatus})",
                FontFamily = Fonts.FrutigerBold,
                HorizontalTextAlignment = TextAlignment.Start,
                MaxLines = 5,
                LineBreakMode = LineBreakMode.NoWrap
            };
            var labelAmount = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? FontSizes.FontSizeMedium1 : FontSizes.FontSizeSmall2,
                Text = amount,
                HorizontalOptions = LayoutOptions.End,
                FontFamily = Fonts.FrutigerBold,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center
            };
            grid.Children.Add(labelDescription, 0, 0);
            grid.Children.Add(labelAmount, 1, 0);
            frame.Content = grid;
            // On iOS the grid is one accessible element, named from both label texts. The labels
            // are removed from the accessibility tree so they are not read twice.
            if (Device.RuntimePlatform == Device.iOS)
            {
                AutomationProperties.SetIsInAccessibleTree(grid, true);
                AutomationProperties.SetName(grid, labelDescription.Text + " " + labelAmount.Text);
                AutomationProperties.SetIsInAccessibleTree(labelDescription, false);
                AutomationProperties.SetIsInAccessibleTree(labelAmount, false);
            }

            return frame;
        }
    }
}
