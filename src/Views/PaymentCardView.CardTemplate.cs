/*
 * Builds, in code, the list cell that shows one payment card item. LoadDataTemplate assembles a
 * ViewCell holding a frame with a two-column grid of status badge, name, number, dates and an
 * action bar, all bound to properties of the cell's binding context. Converters are fetched by key
 * through FindStaticResource, which walks parentValues nearest first and then falls back to the
 * current application's resources, so parentValues must be set before LoadDataTemplate runs.
 * Styles are attached as dynamic resources instead, so they follow later resource changes. The
 * CanDoCardActions flag drives the collapsed frame height, the last two row heights and the
 * visibility of the separator and action bar together.
 */
namespace EvroRa.Views
{
    using EvroRa.Controls;
    using EvroRa.Controls.Extended;
    using Xamarin.Forms;
    
    
    public partial class PaymentCardView : Xamarin.Forms.ContentView
    {
        private sealed partial class PaymentCardTemplate
        {
            /// <summary>
            /// The elements whose resources FindStaticResource searches, nearest first.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Creates a new view tree on every call and returns it as a ViewCell typed as object.
            /// No binding names a source, so every value comes from the binding context the cell
            /// receives, which is one card item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The frame requests 270 units by default; the trigger below lowers this to 190
                // when card actions are off, a drop of 80 units.
                var cardFrame = new Frame
                {
                    Margin = new Thickness(0, 10),
                    BackgroundColor = Color.White,
                    BorderColor = Color.LightGray,
                    HasShadow = false,
                    HeightRequest = 270
                };
                // The trigger fires when the bound CanDoCardActions value matches "false"; when
                // the value changes again its setter is undone and the frame goes back to 270.
                var collapsedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("CanDoCardActions"),
                    Value = "false"
                };
                collapsedTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 190.0 });
                cardFrame.Triggers.Add(collapsedTrigger);

                // Row indices: 0 status and delete icon, 1 card name, 2 captions, 3 number and
                // expiry, 4 empty gap, 5 captions, 6 dates, 7 separator, 8 actions. The fixed rows
                // add up to 30+35+15+20+10+15 = 125 units before the star row.
                var cardGrid = new Grid { Margin = new Thickness(10, 0) };
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                // The last two row heights come from CanDoCardActions through the
                // BooleanHeightConverter resource, with parameter "1" here and "45" for the
                // actions row, the same 45 units the action buttons and divider request. The
                // converter is looked up once, when the template is built.
                var separatorRow = new RowDefinition();
                separatorRow.SetBinding(RowDefinition.HeightProperty, new Binding("CanDoCardActions",
                    converter: (IValueConverter)FindStaticResource("BooleanHeightConverter"),
                    converterParameter: "1"));
                // Added after the seven fixed rows, so this is row 7, where the separator goes.
                cardGrid.RowDefinitions.Add(separatorRow);

                var actionsRow = new RowDefinition();
                actionsRow.SetBinding(RowDefinition.HeightProperty, new Binding("CanDoCardActions",
                    converter: (IValueConverter)FindStaticResource("BooleanHeightConverter"),
                    converterParameter: "45"));
                // Becomes row 8, which holds the action bar.
                cardGrid.RowDefinitions.Add(actionsRow);

                // Status badge
                var statusFrame = new Frame
                {
                    Padding = new Thickness(10, 2),
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Start,
                    CornerRadius = Device.RuntimePlatform == Device.iOS ? 15f
                        : Device.RuntimePlatform == Device.Android ? 30f
                        : 0f
                };
                // The badge sits in row 0, column 0, and its Start alignment keeps it as wide as
                // its label. Its corner radius is 15 on iOS, 30 on Android and 0 on any other
                // platform.
                Grid.SetRow(statusFrame, 0);
                Grid.SetColumn(statusFrame, 0);
                // The badge color is computed from the whole CardStatus value by the
                // StatusToColorConverter resource, while the label inside shows
                // CardStatus.DisplayName.
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CardStatus",
                    converter: (IValueConverter)FindStaticResource("StatusToColorConverter")));

                var statusLabel = new Label
                {
                    AutomationId = EvroRa.Resources.AutomationID.CardStatusText,
                    Padding = new Thickness(0),
                    FontFamily = "FrutigerBold",
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Color.White,
                    TextTransform = TextTransform.Uppercase,
                    VerticalOptions = LayoutOptions.Center
                };
                // Puts the label in the accessibility tree so screen readers reach it. The same
                // call is made for every bound value and action below; the fixed caption labels
                // are left out.
                AutomationProperties.SetIsInAccessibleTree(statusLabel, true);
                statusLabel.SetBinding(Label.TextProperty, "CardStatus.DisplayName");
                statusFrame.Content = statusLabel;
                cardGrid.Children.Add(statusFrame);

                // Delete icon
                var deleteIcon = new SvgView
                {
                    AutomationId = EvroRa.Resources.AutomationID.DeleteButton,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(deleteIcon, true);
                Grid.SetRow(deleteIcon, 0);
                Grid.SetColumn(deleteIcon, 1);
                deleteIcon.SetValue(SvgView.IconFilePathProperty, EvroRa.Resources.SVGPath.TrashIcon);
                deleteIcon.SetValue(SvgView.ImageColorProperty, EvroRa.Resources.Colors.SynevanBlue);
                // Visibility follows CanDelete, and a hidden icon takes no taps, so the gesture
                // below only acts while deletion is allowed.
                deleteIcon.SetBinding(VisualElement.IsVisibleProperty, "CanDelete");
                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveCardCommand");
                // "." binds the parameter to the binding context itself, so RemoveCardCommand
                // receives the card item this cell shows, not one of its properties.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                deleteIcon.GestureRecognizers.Add(deleteTap);
                cardGrid.Children.Add(deleteIcon);

                // Card name
                var cardNameLabel = new Label
                {
                    AutomationId = EvroRa.Resources.AutomationID.CardNameText,
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    VerticalOptions = LayoutOptions.Center
                };
                AutomationProperties.SetIsInAccessibleTree(cardNameLabel, true);
                Grid.SetRow(cardNameLabel, 1);
                // Spans both columns so the name can use the full width; MaxLines 2 with word wrap
                // caps it at two lines.
                Grid.SetColumnSpan(cardNameLabel, 2);
                // SetDynamicResource keeps the style tied to its key, so replacing
                // "ContentHeadingMediumBold" in resources restyles the label later.
                cardNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentHeadingMediumBold");
                cardNameLabel.SetBinding(Label.TextProperty, "CardNameAndStatus");
                cardGrid.Children.Add(cardNameLabel);

                // Card number
                var cardNumberCaption = new Label { Text = EvroRa.Resources.Strings.CardNumber };
                // Captions carry fixed text from string resources and no binding; each sits in row
                // 2 above its value in row 3.
                Grid.SetRow(cardNumberCaption, 2);
                Grid.SetColumn(cardNumberCaption, 0);
                cardNumberCaption.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLightGray");
                cardGrid.Children.Add(cardNumberCaption);

                var cardNumberLabel = new Label { AutomationId = EvroRa.Resources.AutomationID.CardNumberText };
                AutomationProperties.SetIsInAccessibleTree(cardNumberLabel, true);
                Grid.SetRow(cardNumberLabel, 3);
                Grid.SetColumn(cardNumberLabel, 0);
                cardNumberLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmall");
                // CardNumberConverter turns the bound CardNumber into the shown text. The cast
                // throws InvalidCastException if the key resolves to something that is not an
                // IValueConverter.
                cardNumberLabel.SetBinding(Label.TextProperty, new Binding("CardNumber",
                    converter: (IValueConverter)FindStaticResource("CardNumberConverter")));
                cardGrid.Children.Add(cardNumberLabel);

                // Expiration date
                var expiryCaption = new Label { Text = EvroRa.Resources.Strings.ExpirationDate };
                Grid.SetRow(expiryCaption, 2);
                Grid.SetColumn(expiryCaption, 1);
                expiryCaption.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLightGray");
                cardGrid.Children.Add(expiryCaption);

                var expiryLabel = new Label
                {
                    AutomationId = EvroRa.Resources.AutomationID.CardExpirationDateText,
                    TextColor = Color.Black
                };
                // The black text color is a local value, and local values take precedence over
                // style setters, so it stays black whatever ContentBodySmall sets.
                AutomationProperties.SetIsInAccessibleTree(expiryLabel, true);
                Grid.SetRow(expiryLabel, 3);
                Grid.SetColumn(expiryLabel, 1);
                expiryLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmall");
                expiryLabel.SetBinding(Label.TextProperty, "CardExpiry");
                cardGrid.Children.Add(expiryLabel);

                // Mailing date
                var mailingCaption = new Label { Text = EvroRa.Resources.Strings.MailingDate };
                // Mailing and PIN captions use row 5 and their values row 6, the star row, leaving
                // row 4 as a 10-unit gap under the expiry line.
                Grid.SetRow(mailingCaption, 5);
                Grid.SetColumn(mailingCaption, 0);
                mailingCaption.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLightGray");
                cardGrid.Children.Add(mailingCaption);

                var mailingLabel = new Label { AutomationId = EvroRa.Resources.AutomationID.CardMailingDateText };
                AutomationProperties.SetIsInAccessibleTree(mailingLabel, true);
                Grid.SetRow(mailingLabel, 6);
                Grid.SetColumn(mailingLabel, 0);
                mailingLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmall");
                mailingLabel.SetBinding(Label.TextProperty, "MailDate");
                cardGrid.Children.Add(mailingLabel);

                // PIN generation date
                var pinCaption = new Label { Text = EvroRa.Resources.Strings.PinGenerationDate };
                Grid.SetRow(pinCaption, 5);
                Grid.SetColumn(pinCaption, 1);
                pinCaption.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmallLightGray");
                cardGrid.Children.Add(pinCaption);

                var pinLabel = new Label { AutomationId = EvroRa.Resources.AutomationID.PINGenerationDateText };
                AutomationProperties.SetIsInAccessibleTree(pinLabel, true);
                Grid.SetRow(pinLabel, 6);
                Grid.SetColumn(pinLabel, 1);
                pinLabel.SetDynamicResource(VisualElement.StyleProperty, "ContentBodySmall");
                pinLabel.SetBinding(Label.TextProperty, "PinGenerationDate");
                cardGrid.Children.Add(pinLabel);

                // Separator above the actions
                var separator = new BoxView { Margin = new Thickness(-40, 0) };
                // Negative 40-unit side margins let the line reach past the grid's 10-unit side
                // margins toward the frame edges. Both its visibility and its row height follow
                // CanDoCardActions.
                Grid.SetRow(separator, 7);
                Grid.SetColumnSpan(separator, 2);
                separator.SetBinding(VisualElement.IsVisibleProperty, "CanDoCardActions");
                separator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorLineHorizontal");
                cardGrid.Children.Add(separator);

                // Card actions
                var actionsGrid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
                // The bar spans both columns of row 8 and hides as a whole when CanDoCardActions
                // is false; each button inside also has its own visibility flag.
                Grid.SetRow(actionsGrid, 8);
                Grid.SetColumnSpan(actionsGrid, 2);
                actionsGrid.SetBinding(VisualElement.IsVisibleProperty, "CanDoCardActions");
                // Columns hold, in order, the replace button, an 11-unit divider, the
                // report-missing button and the activate button. The divider's 5 + 1 + 5 of margin
                // and width fill those 11 units exactly.
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(11) });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // No column or row is set, so this button lands in column 0, row 0 of the action
                // bar.
                var replaceButton = new ExtendedButton
                {
                    AutomationId = EvroRa.Resources.AutomationID.ReplaceCardLink,
                    HeightRequest = 45,
                    Text = EvroRa.Resources.Strings.ReplaceCard
                };
                AutomationProperties.SetIsInAccessibleTree(replaceButton, true);
                // Star widths come from the column definitions, not from content, so a hidden
                // replace button leaves its share of the width empty instead of giving it to the
                // others.
                replaceButton.SetBinding(VisualElement.IsVisibleProperty, "CanReplace");
                replaceButton.SetBinding(Button.CommandProperty, "ReplaceCardCommand");
                // As with the delete tap, "." hands the card item itself to ReplaceCardCommand.
                replaceButton.SetBinding(Button.CommandParameterProperty, ".");
                replaceButton.SetDynamicResource(VisualElement.StyleProperty, "TertiaryButton");
                // TextLineBreakMode is set through ExtendedButton's bindable property so long
                // button text wraps inside its star column.
                replaceButton.SetValue(ExtendedButton.TextLineBreakModeProperty, LineBreakMode.WordWrap);
                actionsGrid.Children.Add(replaceButton);

                var actionDivider = new BoxView
                {
                    Margin = new Thickness(5, 0),
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 45,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 1
                };
                // The divider has no visibility binding of its own, so it shows whenever the bar
                // does, even if a neighbouring button is hidden.
                Grid.SetColumn(actionDivider, 1);
                actionsGrid.Children.Add(actionDivider);

                var reportMissingButton = new ExtendedButton
                {
                    AutomationId = EvroRa.Resources.AutomationID.ReportCardMissingLink,
                    HeightRequest = 45,
                    Text = EvroRa.Resources.Strings.ReportMissingCard
                };
                AutomationProperties.SetIsInAccessibleTree(reportMissingButton, true);
                Grid.SetColumn(reportMissingButton, 2);
                reportMissingButton.SetBinding(VisualElement.IsVisibleProperty, "CanReportMissing");
                // ReportCardCommand also receives the card item through the "." parameter binding.
                reportMissingButton.SetBinding(Button.CommandProperty, "ReportCardCommand");
                reportMissingButton.SetBinding(Button.CommandParameterProperty, ".");
                reportMissingButton.SetDynamicResource(VisualElement.StyleProperty, "TertiaryButton");
                reportMissingButton.SetValue(ExtendedButton.TextLineBreakModeProperty, LineBreakMode.WordWrap);
                actionsGrid.Children.Add(reportMissingButton);

                // A plain Button, so it gets no wrap setting; FillAndExpand lets it stretch to the
                // row height, and its corner radius is 16 on iOS, 30 on Android and 0 elsewhere.
                var activateButton = new Button
                {
                    AutomationId = EvroRa.Resources.AutomationID.ActivateCardButton,
                    Margin = new Thickness(5, 0),
                    Padding = new Thickness(0),
                    Text = EvroRa.Resources.Strings.Activate,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = Device.RuntimePlatform == Device.iOS ? 16
                        : Device.RuntimePlatform == Device.Android ? 30
                        : 0
                };
                AutomationProperties.SetIsInAccessibleTree(activateButton, true);
                Grid.SetColumn(activateButton, 3);
                // Only Command is bound here, with no CommandParameter, so ActivateCommand is not
                // handed the card item the way the other actions are.
                activateButton.SetBinding(Button.CommandProperty, "ActivateCommand");
                activateButton.SetBinding(VisualElement.IsVisibleProperty, "CanActivate");
                activateButton.SetDynamicResource(VisualElement.StyleProperty, "SecondaryButtonSmall");
                actionsGrid.Children.Add(activateButton);

                cardGrid.Children.Add(actionsGrid);

                // The grid is attached to the frame only once all its rows and children are in
                // place.
                cardFrame.Content = cardGrid;
                // The frame is wrapped in a ViewCell and returned as the template's content.
                var cell = new ViewCell { View = cardFrame };
                return cell;
            }

            /// <summary>
            /// Returns the value for a resource key: the first entry of parentValues whose
            /// resources hold the key wins, then Application.Current's resources, and null when
            /// nothing matches.
            /// </summary>
            private object FindStaticResource(string key)
            {
                // parentValues must be non-null, since a foreach over a null array throws
                // NullReferenceException. Entries that are neither VisualElement nor Application
                // are skipped.
                foreach (object parent in parentValues)
                {
                    // An element whose Resources is null is passed over instead of throwing, and
                    // the search moves on to the next entry.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object elementValue))
                        return elementValue;
                    if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out object applicationValue))
                        return applicationValue;
                }

                // Reached only when no entry of parentValues held the key; a null
                // Application.Current or a null resource dictionary falls through to null.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object currentValue))
                    return currentValue;

                // Callers cast this null to IValueConverter, which succeeds and yields a binding
                // with no converter, so the raw bound value is used.
                return null;
            }
        }
    }
}
