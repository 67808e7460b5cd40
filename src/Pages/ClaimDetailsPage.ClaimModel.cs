/*
 * Shows one claim's details: the constructor wraps the given claim in a ClaimDetailsViewModel,
 * makes it the page's binding context, and builds the row template for DocumentList in code. Each
 * document row shows an icon and an underlined date, and a tap on the row runs the view model's
 * document command with that document's Path.
 */
using EvroRa;
using EvroRa.BackgroundServices;
using EvroRa.Controls;
using EvroRa.Enums;
using EvroRa.Model.AppModels;
using EvroRa.Model.ServiceModels;
using EvroRa.Pages.Popups;
using EvroRa.Pages.Signature;
using EvroRa.Resources;
using EvroRa.Services.Analytics;
using EvroRa.Services.Dependencies.Camera;
using EvroRa.Services.Localization;
using EvroRa.Utilities;
using EvroRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimDetailsPage : BaseContentPage
    {
        public ClaimDetailsPage(ClaimModel claim)
        {
            InitializeComponent();
            ECertifySummaryLabel.FontSize = 20;

            // The claim is passed in as SelectedClaim, so the view model starts with the claim
            // this page was opened for.
            ClaimDetailsViewModel viewModel = new ClaimDetailsViewModel();
            viewModel.SelectedClaim = claim;
            BindingContext = viewModel;
            DocumentList.ItemTemplate = new DataTemplate(() =>
            {
               StackLayout stackLayout = new StackLayout
                {
                    Padding = new Thickness(0,5,5,5),
                    AutomationId=AutomationID.ViewDocumentsButton,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                };
                // These two properties let a screen reader find the row and read it as a single
                // item.
                stackLayout.SetValue(AutomationProperties.NameProperty, Strings.ViewDocument);
                stackLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);

                var tapGestureRecognizer = new TapGestureRecognizer();
               // The row's own binding context is the list item, so the command is reached through
               // claimDetailsPage's BindingContext, which resolves to the view model set earlier.
               tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = claimDetailsPage, Path = "BindingContext.SelectedClaimDocCommand" });
               // This binding has no Source, so it resolves against the list item, and each row
               // passes its own document's Path.
               tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "Path" });
               stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

                stackLayout.Children.Add(new Image
                {
                    Source = Images.CalendarGrayIco,
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 15
                });

                ExtendedLabel dateLabel = new ExtendedLabel
                {
                    HorizontalOptions = LayoutOptions.Center,
                    TextStyle = TextStyling.Underline,
                    VerticalOptions = LayoutOptions.Center
                };
                // A dynamic resource makes the size follow any runtime change to the
                // FontSizeMedium1 resource.
                dateLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium1");
                // Binding paths are matched by name at runtime, so this must match the item's
                // property name exactly.
                dateLabel.SetBinding(Label.TextProperty, "recievedDate");
                stackLayout.Children.Add(dateLabel);
                return stackLayout;
            });

        }
    }
}
