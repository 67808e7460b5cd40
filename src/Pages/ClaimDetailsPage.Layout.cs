/*
 * Builds the claim details page in code as a scrolling four-row grid with a header for provider,
 * claim id and status, a two-column table of claim fields, a documents section and an electronic
 * certification section. Almost every shown value and visibility flag is a path binding against
 * the page's BindingContext. The document list gets its rows from a DataTemplate whose loader
 * creates a fresh row for each document.
 */
using EvroRa.Controls;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Resources;
using Microsoft.AppCenter.Analytics;
using EvroRa.Model;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimDetailsPage : BaseContentPage
    {
        private ClaimDetailsPage claimDetailsPage;
        private Label claimStatus;
        /// <summary>
        /// Holds the horizontal row with the document count and the add-document button.
        /// </summary>
        private StackLayout documentsGrid;
        private BindableStackLayout DocumentList;
        private Label ECertifySummaryLabel;

        /// <summary>
        /// The bindings below name only a path, so they follow any BindingContext the page is given
        /// later, not just the design data set first.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Strings.ClaimDetails;
            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Strings.ClaimDetails);
            BackgroundColor = Color.White;
            BindingContext = DesignModeData.ClaimDetails;

            var labelTitleView = new Style(typeof(Label));
            labelTitleView.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FontSizes.FontSizeMedium1 });
            labelTitleView.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.SynevanFontColorGrey });
            labelTitleView.Setters.Add(new Setter { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase });
            labelTitleView.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, -5) });
            Resources.Add("LabelTitleView", labelTitleView);

            var labelTitleViewDetails = new Style(typeof(Label));
            labelTitleViewDetails.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FontSizes.FontSizeMedium1 });
            labelTitleViewDetails.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.SynevanFontColorGrey });
            labelTitleViewDetails.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, -5) });
            Resources.Add("LabelTitleViewDetails", labelTitleViewDetails);

            Label TitleLabel(string text)
            {
                return new Label { Style = labelTitleView, Text = text };
            }

            Label DetailsLabel(string automationId, string path)
            {
                var label = new Label { AutomationId = automationId };
                AutomationProperties.SetIsInAccessibleTree(label, true);
                label.SetDynamicResource(VisualElement.StyleProperty, "LabelTitleViewDetails");
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            // Header: provider, claim id and status
            var providerNameLabel = new Label { FontSize = FontSizes.FontSizeMedium2 };
            AutomationProperties.SetIsInAccessibleTree(providerNameLabel, true);
            providerNameLabel.SetBinding(Element.AutomationIdProperty, "ClaimProviderNameHeader");
            providerNameLabel.SetBinding(Label.TextProperty, "ClaimProviderNameHeader");

            var claimIdLabel = new Label { FontSize = FontSizes.FontSizeMedium1 };
            AutomationProperties.SetIsInAccessibleTree(claimIdLabel, true);
            claimIdLabel.SetBinding(Element.AutomationIdProperty, "ClaimIdDecoded");
            claimIdLabel.SetBinding(Label.TextProperty, "ClaimIdDecoded");

            var claimTitleStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 150,
                Children = { providerNameLabel, claimIdLabel }
            };
            Grid.SetColumn(claimTitleStack, 0);

            claimStatus = new Label
            {
                AutomationId = AutomationID.ClaimStatusText,
                FontSize = FontSizes.FontSizeMedium2,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            AutomationProperties.SetIsInAccessibleTree(claimStatus, true);
            claimStatus.SetBinding(Label.TextProperty, "ClaimStatus");
            claimStatus.SetBinding(Label.TextColorProperty, "ClaimStatusTextColor");

            var claimStatusImage = new Image
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            claimStatusImage.SetBinding(Image.SourceProperty, "ClaimStatusImage");

            var claimStatusRow = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { claimStatus, claimStatusImage }
            };

            var drarorexClaimStatusLabel = new Label
            {
                AutomationId = AutomationID.DrarorexClaimStatusText,
                FontSize = FontSizes.FontSizeMedium1,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            AutomationProperties.SetIsInAccessibleTree(drarorexClaimStatusLabel, true);
            drarorexClaimStatusLabel.SetBinding(Label.TextProperty, "DrarorexClaimStatus");

            var claimStatusStack = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 150,
                Children = { claimStatusRow, drarorexClaimStatusLabel }
            };
            Grid.SetColumn(claimStatusStack, 1);

            var headerGrid = new Grid
            {
                Margin = new Thickness(30, 10, 30, 10),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { claimTitleStack, claimStatusStack }
            };

            var headerSection = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children = { headerGrid }
            };
            Grid.SetRow(headerSection, 0);

            // Claim details
            var accountInvoiceTitleLabel = new Label { Text = Strings.AccountInvoiceNumber };
            accountInvoiceTitleLabel.SetBinding(VisualElement.IsVisibleProperty, "IsAccountInvoiceNumberVisible");
            accountInvoiceTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelTitleView");

            var titlesStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 15,
                WidthRequest = 150,
                Children =
                {
                    TitleLabel(Strings.VendorProvider),
                    TitleLabel(Strings.ServiceFor),
                    TitleLabel(Strings.DateOfService),
                    TitleLabel(Strings.SubmittedDate),
                    TitleLabel(Strings.ClaimDetailsServiceType),
                    TitleLabel(Strings.TotalAmount),
                    TitleLabel(Strings.PaidAmount),
                    TitleLabel(Strings.NotYetPaid),
                    accountInvoiceTitleLabel
                }
            };
            Grid.SetColumn(titlesStack, 0);

            var accountInvoiceLabel = DetailsLabel(AutomationID.AccountInvoiceNoText, "ClaimAccountInvoiceNumber");
            accountInvoiceLabel.SetBinding(VisualElement.IsVisibleProperty, "IsAccountInvoiceNumberVisible");

            var valuesStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 15,
                WidthRequest = 150,
                Children =
                {
                    DetailsLabel(AutomationID.VendorProviderText, "ClaimProviderNameHeader"),
                    DetailsLabel(AutomationID.ServiceForText, "ClaimServiceFor"),
                    DetailsLabel(AutomationID.ClaimDateText, "ClaimDate"),
                    DetailsLabel(AutomationID.ClaimSubmittedDateText, "ClaimSubmittedDate"),
                    DetailsLabel(AutomationID.ServiceTypeText, "ClaimServiceType"),
                    DetailsLabel(AutomationID.ClaimAmountText, "ClaimCost"),
                    DetailsLabel(AutomationID.ClaimPaidAmountText, "ClaimPaidAmount"),
                    DetailsLabel(AutomationID.ClaimNotPaidAmountText, "ClaimNotYetPaid"),
                    accountInvoiceLabel
                }
            };
            Grid.SetColumn(valuesStack, 1);

            var detailsGrid = new Grid
            {
                Margin = new Thickness(0, -10, 0, 0),
                Padding = new Thickness(30, 15, 30, 0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { titlesStack, valuesStack }
            };

            var detailsSection = new StackLayout
            {
                Children =
                {
                    new BoxView
                    {
                        BackgroundColor = Colors.SynevanGrey,
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start
                    },
                    detailsGrid,
                    new BoxView
                    {
                        Margin = new Thickness(30, 5, 30, 0),
                        BackgroundColor = Colors.SynevanGrey,
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    }
                }
            };
            Grid.SetRow(detailsSection, 1);

            // Documents
            var documentCountLabel = new Label
            {
                AutomationId = AutomationID.DocumentCountText,
                FontSize = FontSizes.FontSizeMedium1,
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(documentCountLabel, true);
            documentCountLabel.SetBinding(Label.TextProperty, "ClaimDocsCount");

            var maxDocumentsLabel = new Label
            {
                FontSize = FontSizes.FontSizeMedium1,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 2,
                Text = Strings.Max5Documents,
                VerticalOptions = LayoutOptions.Center
            };

            var documentCountStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Children = { documentCountLabel, maxDocumentsLabel }
            };

            var addDocumentButton = new RoundedButtonNew
            {
                Padding = new Thickness(15, 0, 15, 0),
                AutomationId = AutomationID.AddDocumentButton,
                BackgroundColor = Colors.SynevanBlue,
                FontSize = FontSizes.FontSizeMedium1,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                Text = Strings.AddDocument
            };
            AutomationProperties.SetIsInAccessibleTree(addDocumentButton, true);
            addDocumentButton.SetBinding(Button.CommandProperty, "ShowAttachmentActionSheetCommand");
            addDocumentButton.SetBinding(VisualElement.IsEnabledProperty, "CanAddMoreDocuments");
            addDocumentButton.SetDynamicResource(VisualElement.StyleProperty, "BoldBlueButton");

            var addDocumentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = { addDocumentButton }
            };
            addDocumentStack.SetBinding(VisualElement.IsVisibleProperty, "CanUploadDocuments");

            documentsGrid = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = { documentCountStack, addDocumentStack }
            };

            var loadingDocumentsView = new ContentView
            {
                Content = new Label { Text = "Loading your documents" }
            };
            loadingDocumentsView.SetBinding(VisualElement.IsVisibleProperty, "IsFetchingDocuments");

            DocumentList = new BindableStackLayout
            {
                Margin = new Thickness(0, 15, 0, 30),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            DocumentList.SetBinding(BindableStackLayout.ItemsSourceProperty, "ClaimDocsList");

            var documentsSection = new StackLayout
            {
                Padding = new Thickness(30, 20, 30, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = { documentsGrid, loadingDocumentsView, DocumentList }
            };
            documentsSection.SetBinding(VisualElement.IsVisibleProperty, "IsDocumentUploadEnabled");
            Grid.SetRow(documentsSection, 2);

            // Electronic certification
            ECertifySummaryLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 5),
                AutomationId = AutomationID.ECertifySummaryText,
                FontSize = FontSizes.FontSizeMedium2,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 10,
                Text = Strings.ECertifySummary
            };
            AutomationProperties.SetIsInAccessibleTree(ECertifySummaryLabel, true);
            ECertifySummaryLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanCertifyDCAP", BindingMode.OneWay));

            var eCertifyButton = new Button
            {
                Padding = new Thickness(10, 5, 10, 5),
                AutomationId = AutomationID.ECertifyButton,
                BackgroundColor = Colors.SynevanBlue,
                BorderColor = Colors.SynevanBlue,
                BorderRadius = 26,
                FontSize = FontSizes.FontSizeLarge1,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Center,
                Text = Strings.ECertifyClaimButtonText,
                VerticalOptions = LayoutOptions.Fill
            };
            AutomationProperties.SetIsInAccessibleTree(eCertifyButton, true);
            eCertifyButton.SetBinding(Button.CommandProperty, "CertifyDCAPFlowCommand");
            eCertifyButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanCertifyDCAP", BindingMode.OneWay));

            var certifySection = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 20),
                Padding = new Thickness(20, 20, 30, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = { ECertifySummaryLabel, eCertifyButton }
            };
            Grid.SetRow(certifySection, 3);

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { headerSection, detailsSection, documentsSection, certifySection }
            };

            var scrollView = new ScrollView { Content = mainGrid };

            var documentTemplateLoader = new DocumentItemTemplateLoader { root = this };
            var documentTemplate = new DataTemplate(documentTemplateLoader.LoadDataTemplate);
            documentTemplateLoader.parentValues = new object[] { documentTemplate, DocumentList, documentsSection, mainGrid, scrollView, this };
            DocumentList.SetValue(BindableStackLayout.ItemTemplateProperty, documentTemplate);

            claimDetailsPage = this;
            Content = scrollView;
        }

        /// <summary>
        /// Builds one row of DocumentList for a claim document: a calendar icon and the document's
        /// name, underlined. A tap runs the page view model's SelectedClaimDocCommand with the
        /// document's Path, which opens it in the image or PDF viewer.
        /// </summary>
        private sealed class DocumentItemTemplateLoader
        {
            internal ClaimDetailsPage root;
            /// <summary>
            /// Assigned after the DataTemplate exists, because the template itself is one of the
            /// stored values.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// The DataTemplate calls this once per document, so each row gets its own view tree
            /// and gesture recognizer.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var row = new StackLayout
                {
                    Padding = new Thickness(0, 5, 5, 5),
                    AutomationId = AutomationID.ViewDocumentsButton,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                // The row has no text of its own for screen readers, so every row gets the same
                // name.
                AutomationProperties.SetName(row, Strings.ViewDocument);
                AutomationProperties.SetIsInAccessibleTree(row, true);

                var tap = new TapGestureRecognizer();
                // The row's BindingContext is its document, so the command comes from the page's
                // view model; root must be set before the first row is built.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedClaimDocCommand", source: root));
                // This resolves against the row's own context, so the command receives that
                // document's Path.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Path");
                row.GestureRecognizers.Add(tap);

                row.Children.Add(new Image
                {
                    Source = Images.CalendarGrayIco,
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 15
                });

                var nameLabel = new ExtendedLabel
                {
                    HorizontalOptions = LayoutOptions.Center,
                    TextStyle = Enums.TextStyling.Underline,
                    VerticalOptions = LayoutOptions.Center
                };
                // A dynamic resource lookup, so the size follows the resource named
                // FontSizeMedium1 if it changes.
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium1");
                nameLabel.SetBinding(Label.TextProperty, "Name");
                row.Children.Add(nameLabel);

                return row;
            }
        }
    }
}
