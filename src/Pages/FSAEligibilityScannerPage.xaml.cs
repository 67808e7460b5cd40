/*
 * A page where the user types or scans a code and sends it through the view model's SubmitCommand;
 * all controls are built in code rather than markup. OnBindingContextChanged caches the view
 * model, and OnParentSet then builds the controls and the layout, so the binding context must
 * already be set when the page gets its parent. The entry's text is mirrored into the view model's
 * ScanValue, and a small clear icon appears only while there is text. A scan result from
 * ScannerPage fills the entry and submits at once, without the user pressing Submit.
 */
using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Controls;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using ZXing.Mobile;
using Images = EvroRa.Resources.Images;

namespace EvroRa.Pages
{
    public partial class FSAEligibilityScannerPage : BaseContentPage
    {
        /// <summary>
        /// Set only in OnBindingContextChanged; several builders and handlers dereference it
        /// without a null check.
        /// </summary>
        FSAEligibilityScannerViewModel viewModel;
        ToolbarItem closeScannerToolbarItem;
        Entry scanEntry;
        Image clearButton;
        RoundedButtonNew scanButton;
        RoundedButtonNew submitButton;
        StackLayout fsaEntryArea;
        StackLayout scanButtonArea;
        StackLayout submitButtonArea;
        Label disclaimerLabel;

        public FSAEligibilityScannerPage()
        {
            InitializeComponent();
            Title = Strings.EligibilityScanner;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// The build order matters: BuildFSAEntryArea places scanEntry and clearButton through
        /// BuildEntryField, and each area builder wraps the button built just before it. Each call
        /// rebuilds every control and attaches handlers to the new instances.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            BuildScanEntry();
            BuildClearButton();
            BuildFSAEntryArea();
            BuildScanButton();
            BuildScanButtonArea();
            BuildSubmitButton();
            BuildSubmitButtonArea();
            BuildDisclaimerLabel();

            // Needs all four areas from the builders above, because createMainContent only places
            // existing fields.
            Content = createMainContent();
            SetBackground();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as cast leaves viewModel null for any other binding context type.
            viewModel = BindingContext as FSAEligibilityScannerViewModel;
        }

        /// <summary>
        /// The outer grid holds a scroll view over a two-column, three-row panel with equal star
        /// sizes. The entry area fills row 0, the scan and submit buttons share row 1 side by side,
        /// and the disclaimer fills row 2.
        /// </summary>
        protected Grid createMainContent()
        {
            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            ScrollView scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            Grid panel = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)}
                },
                Margin = new Thickness(10, 10, 10, 10),
                RowSpacing = 0
            };

            panel.Children.Add(fsaEntryArea, 0, 0);
            panel.Children.Add(scanButtonArea, 0, 1);
            panel.Children.Add(submitButtonArea, 1, 1);
            panel.Children.Add(disclaimerLabel, 0, 2);

            // Column spans are attached properties, so setting them after Children.Add still takes
            // effect.
            Grid.SetColumnSpan(fsaEntryArea, 2);
            Grid.SetColumnSpan(disclaimerLabel, 2);

            scrollView.Content = panel;

            grid.Children.Add(scrollView);

            return grid;
        }

        protected void BuildScanEntry()
        {
            scanEntry = new Entry
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                IsEnabled = true,
                Keyboard = Keyboard.Default,
                Placeholder = Strings.FSAScannerPlaceholder,
                Style = (Style)Application.Current.Resources["SynevanEntry"]
            };

            // Text is assigned before TextChanged is subscribed, so this seeding does not write
            // back to the view model or change the clear icon.
            if (viewModel != null)
            {
                scanEntry.Text = viewModel.ScanValue;
            }

            scanEntry.TextChanged += ScanEntry_TextChanged;
        }

        protected void BuildClearButton()
        {
            // Starts hidden and inert, with no source and disabled; ScanEntry_TextChanged shows it
            // once the entry has text.
            clearButton = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = null,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                IsEnabled = false
            };

            TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e)
                => {
                    // Clears the view model first, then the entry; changing the entry's text also
                    // raises TextChanged, which reaches the same empty state.
                    viewModel.ScanValue = "";
                    scanEntry.Text = "";
                    clearButton.Source = null;
                    clearButton.IsEnabled = false;
                };
            clearButton.GestureRecognizers.Add(gestureRecognizer);
        }

        /// <summary>
        /// Keeps ScanValue equal to the entry text on every change. For example, typing "A" gives
        /// length 1, so the cross icon is shown and enabled; deleting back to "" hides and disables
        /// it.
        /// </summary>
        private void ScanEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.ScanValue = e.NewTextValue;
            if (e.NewTextValue.Length > 0)
            {
                clearButton.IsEnabled = true;
                clearButton.Source = Images.CloseCrossIco;
            }
            else
            {
                clearButton.Source = null;
                clearButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Stacks a caption, the icon/entry/clear row and a 1.2-high grey line that acts as the
        /// entry's underline. A tap anywhere on the area refocuses the entry.
        /// </summary>
        protected void BuildFSAEntryArea()
        {
            fsaEntryArea = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                FontSize = FontSizes.FontSizeMedium1,
                                Margin = new Thickness(5, 0, 5, 0),
                                Text = Strings.ScannerTag
                            },
                            BuildEntryField(),
                            new BoxView
                            {
                                BackgroundColor = Colors.SynevanFontColorSecondaryGrey,
                                HeightRequest = 1.2,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = new Thickness(0, 0, 0, 0)
                            }
                        },
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(10,10,10,10) // Left, Top, Right, Bottom
                    }
                },
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10, 10, 10, 10), // Left, Top, Right, Bottom,
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            TapGestureRecognizer fsaEntryGestureRecognizer = new TapGestureRecognizer();
            fsaEntryGestureRecognizer.Tapped += (s, e) =>
            { EntryGestureRecognizer_Tapped(s, e); };
            fsaEntryArea.GestureRecognizers.Add(fsaEntryGestureRecognizer);
        }

        /// <summary>
        /// The icon column is sized to its content, and the rest is split 8:1 between the entry and
        /// the clear icon. For example, 270 units left after the icon give 240 to the entry and 30
        /// to the icon.
        /// </summary>
        private Grid BuildEntryField()
        {
            Grid grid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition{ Width = new GridLength(8, GridUnitType.Star)},
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(5, 0, 5, 0)
            };

            // InputTransparent lets taps on the icon fall through to the area's tap gesture
            // instead of stopping at the icon.
            grid.Children.Add(
                new SvgView
                {
                    Style = (Style)Application.Current.Resources["SynevanEntryIcon"],
                    IconFilePath = SVGPath.BardCodeIcon,
                    InputTransparent = true
                }, 0, 0);

            grid.Children.Add(scanEntry, 1, 0);
            grid.Children.Add(clearButton, 2, 0);

            return grid;
        }

        protected void BuildScanButton()
        {
            // IsEnabled is read once from EnableScanButton here and is not bound, so later changes
            // to that property do not reach the button. With HeightRequest 40, a radius of 20
            // gives fully rounded ends, and Android gets 40.
            scanButton = new RoundedButtonNew()
            {
                Margin = new Thickness(10, 50, 0, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = viewModel.EnableScanButton,
                Text = Strings.Scan,
                WidthRequest = 140,
                Style = (Style)Application.Current.Resources["BlueButton"],
                CornerRadius = Device.RuntimePlatform == "Android" ? 40 : 20
            };
            // The async lambda adapts the Task-returning handler to the Clicked event.
            scanButton.Clicked += async (s, e) =>
            { await ScanButton_Clicked(); };
        }

        protected void BuildScanButtonArea()
        {
            scanButtonArea = new StackLayout
            {
                Padding = new Thickness(0, 0, 20, 54),
                Margin = new Thickness(20, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,

                Children =
                {
                    scanButton
                }
            };
        }

        protected void BuildSubmitButton()
        {
            // Unlike the scan button, no IsEnabled is set here, so the button stays enabled
            // whatever the view model holds.
            submitButton = new RoundedButtonNew()
            {
                Margin = new Thickness(0, 50, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Application.Current.Resources["BlueButton"],
                Text = Strings.Submit,
                WidthRequest = 140,
                CornerRadius = Device.RuntimePlatform == "Android" ? 40 : 20
            };
            submitButton.Clicked += SubmitButton_Clicked;
        }

        protected void BuildSubmitButtonArea()
        {
            submitButtonArea = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 54),
                Margin = new Thickness(0, 10, 10, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.EndAndExpand,

                Children =
                {
                    submitButton
                }
            };
        }

        protected void BuildDisclaimerLabel()
        {
            disclaimerLabel = new Label
            {
                FontSize = FontSizes.FontSizeMedium1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(30, 4, 30, 10),
                Text = Strings.FSADisclaimer,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
        }

        /// <summary>
        /// The keyboard is opened automatically only when the accessibility feature is off.
        /// Analytics is tracked on every appearance, not just the first.
        /// </summary>
        protected override void OnAppearing()
        {
            if (!AccessibilityManager.IsAccessabilityFeatureEnabled)
            {
                OpenKeyboard();
            }
            base.OnAppearing();

            AnalyticsHelper.Track(PageName.FSAScanner);
        }

        /// <summary>
        /// A new ScannerPage and result handler are created on each click. The result is applied on
        /// the main thread: the scanner is popped, the value is written to the view model and the
        /// entry, and SubmitCommand runs with no press of Submit.
        /// </summary>
        private async Task ScanButton_Clicked()
        {
            ScannerPage page = new ScannerPage();
            page.OnScanResult += (sender, result) =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    // PopAsync is not awaited, so the lines below run while the pop may still be
                    // in progress.
                    Navigation.PopAsync();
                    
                    viewModel.ScanValue = result;
                    // Setting the entry text raises TextChanged, which writes ScanValue again and
                    // shows the clear icon.
                    scanEntry.Text = result;

                    viewModel.SubmitCommand.Execute(null);
                });
            };
            await Navigation.PushAsync(page);
        }

        private void SubmitButton_Clicked(object sender, EventArgs e)
        {
            // The placeholder is visible only while the entry is empty. SubmitCommand runs in
            // every case, so any other validation belongs to the command.
            if(string.IsNullOrEmpty(viewModel?.ScanValue))
            {
                scanEntry.Placeholder = EvroRa.Resources.Strings.RequestFSACode;
                scanEntry.PlaceholderColor = EvroRa.Resources.Colors.SynevanRedError;
            }

            viewModel.SubmitCommand.Execute(null);
        }

        /// <summary>
        /// Unfocusing first makes the delayed Focus in OpenKeyboard take effect even if the entry
        /// already has focus, which brings the keyboard back up.
        /// </summary>
        private void EntryGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            scanEntry.Unfocus();
            OpenKeyboard();
        }

        private void OpenKeyboard()
        {
            // Focus is deferred 200 ms on the main thread, so it runs after the caller, such as
            // OnAppearing, has returned.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(200);
                scanEntry.Focus();
            });
        }
    }
}
