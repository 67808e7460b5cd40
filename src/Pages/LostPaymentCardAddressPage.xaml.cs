/*
 * Builds a scrolling confirmation page for replacing a lost or stolen payment card, all in code
 * after InitializeComponent: a notice box with instructions, a cost section, and a Submit button.
 * The instruction and price labels are kept in fields so that OnBindingContextChanged can fill
 * them from the view model once it arrives. The Submit button hands the action to the view model's
 * ContinueCommand, so the page itself only lays out and displays.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvroRa.Resources;
using System;
using System.Collections.Generic;
using EvroRa.Controls;
using EvroRa.ViewModel;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LostPaymentCardAddressConfirmationPage : BaseContentPage
    {
        /// <summary>
        /// Set on every binding-context change and read when Submit is clicked, so a click always
        /// uses the most recently bound view model.
        /// </summary>
        private LostPaymentCardAddressConfirmationViewModel _viewModel;
        /// <summary>
        /// Created by BuildSelectedCardHolderList and filled later from the view model's card
        /// replacement cost.
        /// </summary>
        private Label _replacementPrice;
        /// <summary>
        /// Created by BuildCustomerInstructions, which BuildHelpCard calls, and given its text once
        /// a view model is bound.
        /// </summary>
        private Label _customerServiceInstructions;

        public LostPaymentCardAddressConfirmationPage()
        {
            InitializeComponent();

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var parentStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The order of this list fixes the top-to-bottom order on screen: help card, cost
            // section, then the Submit button.
            var portraitLayouts = new List<StackLayout>();

            // These builders must run here, before any view model is applied, because they create
            // the two label fields that OnBindingContextChanged writes to.
            var helpCard = BuildHelpCard();
            var selectedCardHolderList = BuildSelectedCardHolderList();
            var cardActions = BuildCardActions();

            portraitLayouts.Add(helpCard);
            portraitLayouts.Add(selectedCardHolderList);
            portraitLayouts.Add(cardActions);

            for (int i = 0; i < portraitLayouts.Count; i++)
            {
                parentStack.Children.Add(portraitLayouts[i]);
            }
            scrollView.Content = parentStack;

            Content = scrollView;

            Title = Strings.ReportCardMissing;
            // An empty back-button title stops the previous page's title from being shown as back
            // text on the next page.
            NavigationPage.SetBackButtonTitle(this, String.Empty);
        }

        private StackLayout BuildCardActions()
        {
            var continueButton = new Button
            {
                CornerRadius = 4,
                BackgroundColor = Colors.SynevanBlue,
                Text = Strings.Submit
            };

            // The button passes null as the command parameter and reads _viewModel only at click
            // time, not when the handler is attached.
            continueButton.Clicked += (s, e) => _viewModel.ContinueCommand.Execute(null);

            var buttonSplit = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(8, 0, 8, 16),
                Padding = 4
            };

            buttonSplit.Children.Add(continueButton);

            return buttonSplit;
        }

        private void BuildCustomerInstructions()
        {
            _customerServiceInstructions = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(4, 2),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = Fonts.FrutigerBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type becomes null through the as cast, and the method
            // returns without touching the labels.
            _viewModel = BindingContext as LostPaymentCardAddressConfirmationViewModel;
            if (_viewModel == null)
                return;

            // Replaces the "$0.00" placeholder that BuildSelectedCardHolderList gives the label.
            _replacementPrice.Text = _viewModel.CardLostStolenCost;
            // The instructions name the selected member and the customer service number, so both
            // must be set on the view model before it is bound.
            _customerServiceInstructions.Text = $"To request a replacement card for account holder {_viewModel.SelectedMember.FullName}, confirm the address listed below and click the 'Submit' button below. If the address below is no longer valid, please call customer service at {_viewModel.CustomerServicePhoneNumber} for assistance updating your address.";
        }

        private StackLayout BuildHelpCard()
        {
            // Must run first, because the grid below places the _customerServiceInstructions label
            // that this call creates.
            BuildCustomerInstructions();

            // The first column is a fixed 40 units wide for the 30 by 30 bell icon, and the star
            // column gives all remaining width to the wrapping instructions text.
            var notificationBox = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var bellIcon = new SvgView
            {
                IconFilePath = SVGPath.BellIcon,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30,
                WidthRequest = 30,
            };

            // Puts the instructions in column 1, row 0, beside the icon.
            notificationBox.Children.Add(_customerServiceInstructions, 1, 0);
            // Added without a position, so the icon goes to the default cell, column 0, row 0.
            notificationBox.Children.Add(bellIcon);

            var layout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Frame
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        CornerRadius = 4,
                        Margin = 8,
                        BackgroundColor = Colors.DarkGrayForms,
                        BorderColor = Colors.DarkGrayForms,
                        Content = notificationBox,
                        HasShadow = false,
                    }
                }
            };

            return layout;
        }

        private StackLayout BuildSelectedCardHolderList()
        {
            // The label starts with a $0.00 placeholder and MaxLines 1, and keeps that text until
            // a view model provides the real cost.
            _replacementPrice = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(4, 8, 4, 4),
                Text = $"$0.00",
                MaxLines = 1,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontFamily = Fonts.FrutigerBold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // Stacks a COST heading, the price label and a small semi-transparent note, in that
            // order.
            var costList = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(16, 8, 16, 16),
                Padding = 4,
                Children =
                {
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(0, 4, 0, 0),
                        Text = $"COST",
                        MaxLines = 1,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        FontFamily = Fonts.FrutigerBold,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                    },
                    _replacementPrice,
                    new Label
                    {
                        Text = $"Note: All card numbers for the subscriber of this account and his/her dependents match. Processing replacement for a lost or stolen card will result in all cards associated with this account to be disabled until new cards are received in the mail and activated. You will not be able to request additional lost or stolen card replacements for 14 days once an initial request is submitted.",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Colors.SemiTransparentBlack,
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        Margin = 16,
                    }
                }
            };

            return costList;
        }
    }
}
