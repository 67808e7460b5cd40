/*
 * Builds a claims list screen in code: a filter bar, a pull-to-refresh list with an
 * infinite-scroll behavior, and a load-more button in the list footer. The constructor calls the
 * builder methods, which store each control in a field. Once a DashboardViewModel becomes the
 * binding context, the view pushes filter changes into it and, whenever it raises a property
 * change, copies its list, flags and commands onto those stored controls. Tapping a claim selects
 * it and sends the claim's ChargeId to the view model's selection command.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Controls;
using EvroRa.ViewModel;
using EvroRa.Adapter;
using EvroRa.DTO;
using Xamarin.Forms.Extended;
using EvroRa.Resources;
using EvroRa.Controls.Extended;

namespace EvroRa.Views
{
    public partial class ClaimStatusView : ContentView
    {
        /// <summary>
        /// Set only from the binding context and null until a DashboardViewModel is bound; the
        /// empty-label check and the property-changed handler both depend on it.
        /// </summary>
        private DashboardViewModel viewModel;
        /// <summary>
        /// These controls are created by the builder methods and kept in fields so the view-model
        /// handler can update them later.
        /// </summary>
        private StackLayout filterBar;
        private ClaimFilterControl claimFilterControl;
        private ExtendedListView claimsListView;
        private InfiniteScrollBehavior infiniteScrollBehavior;
        private Grid footer;
        private RoundedButtonNew loadButton;
        public ClaimStatusView()
        {
            InitializeComponent();
            var mainGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                RowSpacing = 0 // Row Spacing = 0
            };
            // Order matters: GetClaimsListView assigns claimsListView, which the ItemTapped
            // subscription below dereferences, and GetFilterBar assigns claimFilterControl, which
            // OnBindingContextChanged uses.
            mainGrid.Children.Add(GetFilterBar(), 0, 0);
            mainGrid.Children.Add(GetClaimsListView(), 0, 1);

            claimsListView.ItemTapped += (sender, e) =>
            {
                // A tap event can carry no item; returning early skips the cast and the command
                // call.
                if (e.Item == null)
                {
                    return;
                }
                //used set the view cell selected when selecting back on the list view
                var claim = (Claim)e.Item;
                ((ListView)sender).SelectedItem = claim;
                // Only the claim's ChargeId is passed to the command, not the Claim object.
                viewModel.SelectedClaimCommand.Execute(claim.ChargeId);
            };
            BackgroundColor = Color.White;
            Content = mainGrid;
        }

        public StackLayout GetFilterBar()
        {
            claimFilterControl = new ClaimFilterControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var filterBorder = new BoxView { BackgroundColor = Colors.GrayBackground, HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand };
            filterBar = new StackLayout
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0, // Spacing = 0
                Children =
                {
                     claimFilterControl,
                     filterBorder
                }
            };
            return filterBar;
        }

        public Grid GetClaimsListView()
        {

            // The Footer initializer calls GetFooter, which also assigns the footer and loadButton
            // fields used by the view-model handler; every cell gets a fixed height of 105.
            claimsListView = new ExtendedListView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                RowHeight = 105,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(typeof(ClaimStatusViewCell)),
                Footer = GetFooter()
            };

            infiniteScrollBehavior = new InfiniteScrollBehavior();
            claimsListView.Behaviors.Add(infiniteScrollBehavior);

            var gridContainer = new Grid();
            gridContainer.Children.Add(claimsListView);
            // The empty-state label is added unless a view model is already set with the claim
            // list enabled; its visibility then follows the binding below.
            if (viewModel == null || !viewModel.IsClaimListEnabled)
            {
                var emptyLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["SynevanEmptyContainerLabel"],
                    Text = EvroRa.Resources.Strings.ClaimsListEmpty
                };
                // The binding uses the inherited binding context, so the label shows when
                // IsClaimListEnabled is false and hides when it is true.
                emptyLabel.SetBinding(Label.IsVisibleProperty, "IsClaimListEnabled", converter: new EvroRa.Converters.InverseBooleanConverter());
                gridContainer.Children.Add(emptyLabel);
            }
            return gridContainer;
        }

        public Grid GetFooter()
        {
            // With a height of 40, the corner radius is 40 on Android and 20, half the height, on
            // other platforms.
            loadButton = new RoundedButtonNew
            {
                Text = EvroRa.Resources.Strings.LoadMoreClaimsButtonText,
                HeightRequest = 40,
                WidthRequest = 300,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = Device.RuntimePlatform == "Android" ? 40 : 20,
                Style = (Style)Application.Current.Resources["BlueButton"],
            };

            // The 6-unit padding remains even when the button is hidden, which is why the handler
            // controls footer visibility separately from the button.
            footer = new Grid
            {
                Padding = 6,
                Children =
                {
                    loadButton
                }
            };
            return footer;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type leaves viewModel null, and none of the wiring
            // below runs.
            viewModel = BindingContext as DashboardViewModel;
            if (viewModel != null)
            {
                // Any property change on the filter control, not just a change of selection,
                // copies SelectedIndex into the view model.
                claimFilterControl.PropertyChanged += (sender, e) =>
                {
                    viewModel.SelectedClaimFilterIndex = claimFilterControl.SelectedIndex;
                };

                // Each view-model property change reapplies the full state rather than only the
                // changed property, and the list gets no items or commands until the first change
                // is raised. For example, with CanFetch true and IsNotEmpty false, the footer
                // shows but the load button is hidden, although it stays enabled.
                viewModel.PropertyChanged += (sender, e) =>
                {
                    try
                    {

                        if (viewModel != null)
                        {
                            filterBar.IsVisible = viewModel.IsClaimListEnabled;
                            footer.IsVisible = viewModel.CanFetch;
                            loadButton.IsVisible = viewModel.CanFetch && viewModel.IsNotEmpty;
                            loadButton.IsEnabled = viewModel.CanFetch;
                            claimsListView.ItemsSource = viewModel.ClaimsList;
                            // Pull-to-refresh state and its command both come from the view model,
                            // so the list's refresh spinner follows RefreshingClaimStatus.
                            claimsListView.IsRefreshing = viewModel.RefreshingClaimStatus;
                            claimsListView.RefreshCommand = viewModel.RefreshClaimStatusCommand;
                            claimsListView.SelectedItem = viewModel.SelectedClaimInformation;
                            claimFilterControl.SearchCommand = viewModel.SearchCommand;
                            loadButton.Command = viewModel.LoadMoreClaimsCommand;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        // The error is reported with flags showing which of the view model and
                        // controls were null, each recorded as "True" or "False".
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>
                        {
                            { "viewModel", $"{viewModel == null}"},
                            { "filterBar", $"{filterBar == null}"},
                            { "footer", $"{footer == null}"},
                            { "loadButton", $"{loadButton == null}"},
                            { "claimsListView", $"{claimsListView == null}"},
                            { "claimFilterControl", $"{claimFilterControl == null}"},
                        });
                    }
                };
            }
        }
    }
}
