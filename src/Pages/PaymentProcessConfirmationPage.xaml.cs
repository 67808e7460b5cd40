/*
 * Builds the confirmation step of a payment flow in code: a step indicator with the third dot
 * highlighted, the claim's details, its attached documents, and Prev and Confirm controls. Every
 * value, visibility flag and command is bound by name, so the page's BindingContext must supply
 * properties such as ClaimDate, ClaimDocsList, ConfirmCommand and ConfirmButtonState.
 */
using EvroRa.Analytics;
using EvroRa.Enums;
using EvroRa.Resources;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Helpers;
using EvroRa.Controls;
using EvroRa.Controls.Shapes;

namespace EvroRa.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PaymentProcessConfirmationPage : BasePaymentContentPage
	{
		private PaymentProcessConfirmationPage paymentProcessConfirmationPage;
		private StackLayout stepsDots;
		private BindableStackLayout DocumentList;
		private AnimatedStackLayout stackLayoutPrev;
		private AnimatedStackLayout stackLayoutConfirm;

		public PaymentProcessConfirmationPage()
		{
			// Calls the private builder below, which creates the page styles and the whole view
			// tree.
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, true);
			NavigationPage.SetHasBackButton(this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so returning to the page records it again.
			AnalyticsHelper.Track(PageName.PaymentProcessConfirmation);
		}

		/// <summary>
		/// Styles are added to Resources first because the date-of-service label reads
		/// Resources["LabelTitleView"] directly and would fail if the style were missing.
		/// </summary>
		private void InitializeComponent()
		{
			paymentProcessConfirmationPage = this;

			this.SetBinding(TitleProperty, "NavigationBarTitle");
			AutomationProperties.SetIsInAccessibleTree(this, true);
			this.SetBinding(AutomationProperties.NameProperty, "NavigationBarTitle");
			HasBackground = true;
			BackgroundColor = Color.White;

			// Page styles
			var labelTitleViewDetails = new Style(typeof(Label));
			labelTitleViewDetails.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FontSizes.FontSizeMedium1 });
			labelTitleViewDetails.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.SynevanFontColorGrey });
			labelTitleViewDetails.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, -5) });
			Resources.Add("LabelTitleViewDetails", labelTitleViewDetails);

			var labelTitleView = new Style(typeof(Label));
			labelTitleView.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FontSizes.FontSizeMedium1 });
			labelTitleView.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.SynevanFontColorGrey });
			labelTitleView.Setters.Add(new Setter { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase });
			labelTitleView.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, -5) });
			Resources.Add("LabelTitleView", labelTitleView);

			// Toolbar
			var cancelItem = new ToolbarItem { Order = ToolbarItemOrder.Primary, Priority = 0, Text = Strings.CancelMinus };
			cancelItem.SetBinding(MenuItem.CommandProperty, "CancelPaymentCommand");
			ToolbarItems.Add(cancelItem);

			var saveItem = new ToolbarItem { Order = ToolbarItemOrder.Primary, Priority = 1, Text = Strings.Save };
			saveItem.SetBinding(MenuItem.CommandProperty, "SavePaymentCommand");
			ToolbarItems.Add(saveItem);

			Label CreateTitleLabel(string text, string visibilityPath = null)
			{
				var label = new Label();
				if (visibilityPath != null)
					label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
				label.Text = text;
				label.SetDynamicResource(VisualElement.StyleProperty, "LabelTitleView");
				return label;
			}

			Label CreateDetailsLabel(string automationId, string textPath, string visibilityPath = null)
			{
				var label = new Label();
				AutomationProperties.SetIsInAccessibleTree(label, true);
				label.AutomationId = automationId;
				if (visibilityPath != null)
					label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
				label.SetBinding(Label.TextProperty, textPath);
				label.SetDynamicResource(VisualElement.StyleProperty, "LabelTitleViewDetails");
				return label;
			}

			var rootGrid = new Grid();
			var scrollView = new ScrollView();
			var contentGrid = new Grid { RowSpacing = 0 };
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			// Step indicator and header
			stepsDots = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetRow(stepsDots, 0);
			Grid.SetColumnSpan(stepsDots, 2);

			var dotsContainer = new StackLayout
			{
				Margin = new Thickness(0, 20),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			var dotsRow = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal
			};
			dotsRow.Children.Add(new Circle { Size = 10, VerticalOptions = LayoutOptions.Center, BackgroundColor = Colors.SynevanGray });
			dotsRow.Children.Add(new Circle { Size = 10, Margin = new Thickness(10, 0, 10, 0), VerticalOptions = LayoutOptions.Center, BackgroundColor = Colors.SynevanGray });
			dotsRow.Children.Add(new Circle { Size = 10, VerticalOptions = LayoutOptions.Center, BackgroundColor = Colors.SynevanOrange });
			dotsContainer.Children.Add(dotsRow);
			stepsDots.Children.Add(dotsContainer);

			var headerLabel = new Label
			{
				Margin = new Thickness(20, 0, 20, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				Text = Strings.PaymentStep3HeaderText
			};
			headerLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeLarge2");
			stepsDots.Children.Add(headerLabel);
			contentGrid.Children.Add(stepsDots);

			// Claim details
			var detailsLayout = new StackLayout();
			Grid.SetRow(detailsLayout, 1);
			Grid.SetColumnSpan(detailsLayout, 2);

			var detailsGrid = new Grid
			{
				Padding = new Thickness(30, 20, 30, 10),
				ColumnSpacing = 0,
				RowSpacing = 0
			};
			detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var titlesColumn = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Spacing = 15,
				WidthRequest = 150
			};
			Grid.SetColumn(titlesColumn, 0);

			var dateOfServiceLabel = new Label { Text = Strings.DateOfService };
			dateOfServiceLabel.Style = (Style)Resources["LabelTitleView"];
			titlesColumn.Children.Add(dateOfServiceLabel);
			titlesColumn.Children.Add(CreateTitleLabel(Strings.Provider));
			titlesColumn.Children.Add(CreateTitleLabel(Strings.ServiceFor));
			titlesColumn.Children.Add(CreateTitleLabel(Strings.ServiceType));
			titlesColumn.Children.Add(CreateTitleLabel(Strings.Description, "IsDescriptionVisible"));
			titlesColumn.Children.Add(CreateTitleLabel(Strings.AccountInvoiceNumber, "IsAccountInvoiceNumberVisible"));
			titlesColumn.Children.Add(CreateTitleLabel(Strings.CheckMemo, "IsCheckMemoVisible"));
			titlesColumn.Children.Add(CreateTitleLabel(Strings.Cost));
			detailsGrid.Children.Add(titlesColumn);

			var valuesColumn = new StackLayout
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Spacing = 15,
				WidthRequest = 150
			};
			Grid.SetColumn(valuesColumn, 1);
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.ClaimDateText, "ClaimDate"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.VendorProviderText, "ClaimProviderName"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.ServiceForText, "ClaimServiceFor"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.ServiceTypeText, "ClaimServiceType"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.DescriptionText, "ClaimDescription", "IsDescriptionVisible"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.AccountInvoiceNoText, "ClaimAccountInvoiceNumber", "IsAccountInvoiceNumberVisible"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.MemoText, "ClaimCheckMemo", "IsCheckMemoVisible"));
			valuesColumn.Children.Add(CreateDetailsLabel(AutomationID.ClaimAmountText, "ClaimCost"));
			detailsGrid.Children.Add(valuesColumn);
			detailsLayout.Children.Add(detailsGrid);

			detailsLayout.Children.Add(new BoxView
			{
				Margin = new Thickness(30, 10, 30, 0),
				BackgroundColor = Colors.SynevanGrey,
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});
			contentGrid.Children.Add(detailsLayout);

			// Documents
			var documentsLayout = new StackLayout { Padding = new Thickness(30, 30, 30, 10) };
			Grid.SetRow(documentsLayout, 2);
			Grid.SetColumnSpan(documentsLayout, 2);

			var documentCountLabel = new Label();
			AutomationProperties.SetIsInAccessibleTree(documentCountLabel, true);
			documentCountLabel.AutomationId = AutomationID.DocumentCountText;
			documentCountLabel.FontSize = (double)FontSizes.FontSizeMedium2;
			documentCountLabel.HorizontalOptions = LayoutOptions.Start;
			documentCountLabel.SetBinding(Label.TextProperty, "ClaimDocsCount");
			documentCountLabel.VerticalOptions = LayoutOptions.Center;
			documentsLayout.Children.Add(documentCountLabel);

			DocumentList = new BindableStackLayout();
			AutomationProperties.SetIsInAccessibleTree(DocumentList, true);
			DocumentList.AutomationId = AutomationID.DocumentList;
			DocumentList.Margin = new Thickness(0, 15, 0, 0);
			DocumentList.HorizontalOptions = LayoutOptions.FillAndExpand;
			DocumentList.SetBinding(BindableStackLayout.ItemsSourceProperty, "ClaimDocsList");
			DocumentList.Spacing = 10;
			DocumentList.VerticalOptions = LayoutOptions.StartAndExpand;

			var documentTemplate = new DataTemplate();
			var documentItemTemplate = new DocumentItemTemplate
			{
				parentValues = new object[] { documentTemplate, DocumentList, documentsLayout, contentGrid, scrollView, rootGrid, this },
				root = this
			};
			((Xamarin.Forms.Internals.IDataTemplate)documentTemplate).LoadTemplate = documentItemTemplate.LoadDataTemplate;
			DocumentList.SetValue(BindableStackLayout.ItemTemplateProperty, documentTemplate);
			documentsLayout.Children.Add(DocumentList);
			contentGrid.Children.Add(documentsLayout);

			// Previous step
			var previousLayout = new StackLayout
			{
				Margin = new Thickness(0, 10, 0, 54),
				Padding = new Thickness(30, 0, 0, 0),
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetRow(previousLayout, 3);
			Grid.SetColumn(previousLayout, 0);

			stackLayoutPrev = new AnimatedStackLayout { Orientation = StackOrientation.Horizontal };
			var previousTap = new TapGestureRecognizer();
			previousTap.SetBinding(TapGestureRecognizer.CommandProperty, "PreviousStepCommand");
			stackLayoutPrev.GestureRecognizers.Add(previousTap);

			var leftArrowIcon = new SvgView
			{
				HeightRequest = 15,
				WidthRequest = 15,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, 0, 0, 25) : new Thickness(0)
			};
			leftArrowIcon.SetValue(SvgView.IconFilePathProperty, SVGPath.LeftArrowIcon);
			leftArrowIcon.SetValue(SvgView.ImageColorProperty, Colors.SynevanBlue);
			stackLayoutPrev.Children.Add(leftArrowIcon);

			var previousButton = new Button { AutomationId = AutomationID.PreviousButton };
			AutomationProperties.SetIsInAccessibleTree(previousButton, true);
			previousButton.BackgroundColor = Color.Transparent;
			previousButton.SetBinding(Button.CommandProperty, "PreviousStepCommand");
			previousButton.SetDynamicResource(Button.FontSizeProperty, "FontSizeLarge1");
			previousButton.HorizontalOptions = LayoutOptions.Center;
			previousButton.Text = Strings.Prev;
			previousButton.TextColor = Colors.SynevanBlue;
			previousButton.VerticalOptions = LayoutOptions.Center;
			previousButton.Padding = Device.RuntimePlatform == Device.Android ? new Thickness(0, 10, 20, 10) : new Thickness(0);
			stackLayoutPrev.Children.Add(previousButton);
			previousLayout.Children.Add(stackLayoutPrev);
			contentGrid.Children.Add(previousLayout);

			// Confirm
			var confirmLayout = new StackLayout
			{
				Margin = new Thickness(0, 10, 0, 54),
				Padding = new Thickness(0, 0, 30, 0),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetRow(confirmLayout, 3);
			Grid.SetColumn(confirmLayout, 1);

			stackLayoutConfirm = new AnimatedStackLayout
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal
			};
			stackLayoutConfirm.SetBinding(VisualElement.IsEnabledProperty, "ConfirmButtonState");
			var confirmTap = new TapGestureRecognizer();
			confirmTap.SetBinding(TapGestureRecognizer.CommandProperty, "ConfirmCommand");
			stackLayoutConfirm.GestureRecognizers.Add(confirmTap);

			var confirmButton = new Button { AutomationId = AutomationID.ConfirmButton };
			AutomationProperties.SetIsInAccessibleTree(confirmButton, true);
			confirmButton.SetDynamicResource(Button.FontSizeProperty, "FontSizeLarge1");
			confirmButton.HorizontalOptions = LayoutOptions.Center;
			confirmButton.Text = Strings.Confirm;
			confirmButton.TextColor = Colors.SynevanBlue;
			confirmButton.BackgroundColor = Color.Transparent;
			confirmButton.SetBinding(Button.CommandProperty, "ConfirmCommand");
			confirmButton.VerticalOptions = LayoutOptions.Center;
			confirmButton.Padding = Device.RuntimePlatform == Device.Android ? new Thickness(20, 10, 0, 10) : new Thickness(0);
			stackLayoutConfirm.Children.Add(confirmButton);

			var checkIcon = new SvgView
			{
				HeightRequest = 20,
				WidthRequest = 20,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			checkIcon.SetValue(SvgView.IconFilePathProperty, SVGPath.CheckIcon);
			checkIcon.SetValue(SvgView.ImageColorProperty, Colors.SynevanBlue);
			stackLayoutConfirm.Children.Add(checkIcon);
			confirmLayout.Children.Add(stackLayoutConfirm);
			contentGrid.Children.Add(confirmLayout);

			scrollView.Content = contentGrid;
			rootGrid.Children.Add(scrollView);
			Content = rootGrid;
		}

		/// <summary>
		/// Builds one row of the document list: an icon and the underlined document name. A tap
		/// runs the page's SelectedClaimDocCommand with the document's Path.
		/// </summary>
		private sealed class DocumentItemTemplate
		{
			internal object[] parentValues;

			internal PaymentProcessConfirmationPage root;

			/// <summary>
			/// The DataTemplate calls this once per document, and each call returns a new row so no
			/// two rows share controls.
			/// </summary>
			internal object LoadDataTemplate()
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
				// A row's BindingContext is the document, so the command is bound through the
				// page's BindingContext instead.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedClaimDocCommand", source: root));
				// The parameter comes from the document's own Path.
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
				AutomationProperties.SetIsInAccessibleTree(label, true);
				AutomationProperties.SetHelpText(label, "View Attachment, Button");
				label.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium1");
				label.SetBinding(Label.TextProperty, new Binding("Name"));
				stackLayout.Children.Add(label);

				return stackLayout;
			}
		}
	}
}
