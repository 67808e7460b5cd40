/*
 * Builds the card settings view in code and forwards reader-connection subscription calls to the
 * PaymentCardViewModel in its binding context. Its header labels, button and pull-to-refresh card
 * list bind to that context by property name.
 */
using EvroRa.Converters;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlFilePath("Views/Settings/PaymentCardView.xaml")]
    public partial class PaymentCardView : ContentView
	{
        /// <summary>
        /// Yields null when the binding context is unset or of another type, so both forwarding
        /// methods then do nothing.
        /// </summary>
        private PaymentCardViewModel CardVm
        {
            get
            {
                return BindingContext as PaymentCardViewModel;
            }
        }
        public void SubscribeToReaderConnection()
        {
            if (CardVm != null)
            {
                CardVm.SubscribeToReaderConnection();
            }
        }

        public void UnsubscribeToReaderConnection()
        {
            if (CardVm != null)
            {
                CardVm.UnsubscribeToReaderConnection();
            }
        }

        /// <summary>
        /// Converters are registered in this view's resources before the list's cell template can
        /// look them up.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("CardNumberConverter", new CardNumberConverter());
            resources.Add("StatusToColorConverter", new CardStatusToColorConverter());
            resources.Add("BooleanHeightConverter", new BooleanHeightConverter());
            Resources = resources;

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var accountsHeader = new Label
            {
                AutomationId = AutomationID.AccountsOnCardText,
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Text = Strings.AccountsOnCard
            };
            AutomationProperties.SetIsInAccessibleTree(accountsHeader, true);
            accountsHeader.SetDynamicResource(VisualElement.StyleProperty, "PrimarySectionHeaderMediumBold");
            layout.Children.Add(accountsHeader);

            var accountsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center
            };
            accountsLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLight");
            accountsLabel.SetBinding(Label.TextProperty, "AccountsOnCard");
            layout.Children.Add(accountsLabel);

            var agreementLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Strings.CardHolderAggreement,
                TextDecorations = TextDecorations.Underline,
                Margin = new Thickness(5),
                TextColor = Colors.SynevanBlue
            };
            agreementLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLight");
            var agreementTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            agreementTap.SetBinding(TapGestureRecognizer.CommandProperty, "ViewCardholderAgreementCommand");
            agreementLabel.GestureRecognizers.Add(agreementTap);
            layout.Children.Add(agreementLabel);

            var faqLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Strings.CardFAQ,
                Margin = new Thickness(5),
                TextDecorations = TextDecorations.Underline,
                TextColor = Colors.SynevanBlue
            };
            faqLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLight");
            var faqTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            faqTap.SetBinding(TapGestureRecognizer.CommandProperty, "CardFAQCommand");
            faqLabel.GestureRecognizers.Add(faqTap);
            layout.Children.Add(faqLabel);

            var addCardHolderButton = new Button
            {
                AutomationId = AutomationID.AddCardholderButton,
                Margin = new Thickness(0, 5, 0, 0),
                FontFamily = "FrutigerBold",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Strings.AddCardHolder,
                WidthRequest = 280
            };
            AutomationProperties.SetIsInAccessibleTree(addCardHolderButton, true);
            addCardHolderButton.SetBinding(Button.CommandProperty, "AddCardHolderCommand");
            addCardHolderButton.SetBinding(VisualElement.IsVisibleProperty, "CanAddCardHolder");
            addCardHolderButton.SetDynamicResource(VisualElement.StyleProperty, "SecondaryButton");
            layout.Children.Add(addCardHolderButton);

            var cardList = new ListView
            {
                AutomationId = AutomationID.CardList,
                Margin = new Thickness(0, 10),
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                RowHeight = 295,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadCardTemplate)
            };
            AutomationProperties.SetIsInAccessibleTree(cardList, true);
            cardList.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            cardList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "PaymentCards");
            cardList.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            layout.Children.Add(cardList);

            Content = layout;
        }

        /// <summary>
        /// Builds one card cell of the list. The template looks up its converters in this view's
        /// resources first, then in the application's.
        /// </summary>
        private object LoadCardTemplate()
        {
            var template = new PaymentCardTemplate { parentValues = new object[] { this } };
            return template.LoadDataTemplate();
        }
    }
}
