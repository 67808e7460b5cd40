/*
 * Builds the view for one document tile: a fixed-size grid that stacks a thumbnail, a tappable
 * icon and a name label, each bound to the document item. Tapping the icon runs the page's remove
 * command with the item's Id, so root must be set before LoadDataTemplate is called.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Resources;

namespace EvroRa.Pages
{
    public partial class PaymentProcessStep2Page
    {
        private sealed class DocumentItemTemplate
        {
            /// <summary>
            /// Read when LoadDataTemplate builds the remove-command binding, so assign it before
            /// that call.
            /// </summary>
            internal PaymentProcessStep2Page root;

            public DocumentItemTemplate() { }

            internal object LoadDataTemplate()
            {
                // The grid has no rows or columns, so all children share one cell and overlap in
                // the order added. For example, the centred 80-high thumbnail sits (110 − 80) / 2
                // = 15 from the top, which matches the icon's top margin.
                var grid = new Grid
                {
                    HeightRequest = 110,
                    WidthRequest = 80
                };

                var thumbnail = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 80,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 80
                };
                thumbnail.SetBinding(Image.SourceProperty, "Thumbnail");
                grid.Children.Add(thumbnail);

                var removeIcon = new Image
                {
                    Margin = new Thickness(0, 15, 0, 0),
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.Start,
                    Source = Images.IncompleteIcon,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 30
                };
                var removeTap = new TapGestureRecognizer();
                // The command comes from the page's BindingContext because the tile's own context
                // is the document item.
                removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveDocumentCommand", source: root));
                // The item's Id tells the command which document to remove.
                removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                removeIcon.GestureRecognizers.Add(removeTap);
                grid.Children.Add(removeIcon);

                var nameLabel = new Label
                {
                    AutomationId = AutomationID.DocumentName,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.MiddleTruncation,
                    TextColor = Colors.SynevanFontColorGrey,
                    VerticalOptions = LayoutOptions.End
                };
                AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall1");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(nameLabel);

                return grid;
            }
        }
    }
}
