using System.Linq.Expressions;
using EvroRa.Utils;
using EvroRa.ViewModels;
using EvroRa.Interfaces;
using EvroRa.Models;
using EvroRa.Controls;
using Rg.Plugins.Popup.Services;
using EvroRa.Models.RequestModels;
using EvroRa.Baseclasses;
using EvroRa.Models.ResponseModels;
using EvroRa.Services;
using EvroRa.Resources;
using Xamarin.Essentials;
using EvroRa.Enums;
using EvroRa.Control;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.CommunityToolkit.Extensions;

namespace EvroRa.Pages
{
    public partial class PaymentProcessConfirmationPage : BasePaymentContentPage
    {
        private DataTemplate CreateDocumentItemTemplate()
        {
            // The factory runs once per row, so every row gets its own layout, gesture recognizer
            // and bindings.
            return new DataTemplate(() =>
            {
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(0, 5, 5, 5),
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The row's BindingContext is the document item, so the command is reached through
                // the page's BindingContext rather than bound relative to the row.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedClaimDocCommand", source: paymentProcessConfirmationPage));
                // A relative "Path" binding resolves against the document item, so each tap passes
                // that row's own path.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Path"));

                stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

                var image = new Image
                {
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = Images.CalendarGrayIco,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 15
                };
                stackLayout.Children.Add(image);

                var label = new ExtendedLabel
                {
                    AutomationId = AutomationID.DocumentName,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextStyle = TextStyling.Underline
                };
                // The label is the tap target announced to screen readers; the help text presents
                // it as a button, although the tap is handled by the enclosing layout.
                AutomationProperties.SetIsInAccessibleTree(label, true);
                AutomationProperties.SetHelpText(label, "View Attachment, Button");
                // A dynamic resource lets the font size follow later changes to the
                // "FontSizeMedium1" resource.
                label.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium1");
                label.SetBinding(Label.TextProperty, new Binding("Name"));
                stackLayout.Children.Add(label);

                return stackLayout;
            });
        }
    }
}
