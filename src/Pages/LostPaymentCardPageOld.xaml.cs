/*
 * Builds, in code, a scrollable page for reporting a lost or stolen payment card. The page has
 * three sections: a help card with instructions, a single-select list of cardholders, and a
 * Continue button. The instruction label and the cardholder list are created during construction,
 * but their contents are filled in only when a LostPaymentCardViewModelOld becomes the binding
 * context. After that, the list's items and height are refreshed whenever Members changes or is
 * replaced. Tapping a member makes it the only selected one, and Continue passes control to the
 * view model's command.
 */
using EvroRa.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
	public partial class LostPaymentCardPageOld : BaseContentPage
	{
		private LostPaymentCardViewModelOld _viewModel;
		private ListView _selectedMemberListView;
		private Label _customerServiceInstructions;

		public LostPaymentCardPageOld()
		{
			InitializeComponent();
			
			ScrollView scrollView = new ScrollView { Orientation = ScrollOrientation.Vertical };
			scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
			// Created before the sections are built, because BuildSelectedCardHolderList
			// configures this list and OnBindingContextChanged later assigns its items.
			_selectedMemberListView = new ListView(ListViewCachingStrategy.RecycleElement);
			// Sections are stacked in this order. BuildHelpCard also creates
			// _customerServiceInstructions, which OnBindingContextChanged writes to.
			List<StackLayout> pageElements = new List<StackLayout>
			{
				BuildHelpCard(),
				BuildSelectedCardHolderList(),
				BuildCardActions(),
			};
			var mainLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand,
				                               HorizontalOptions = LayoutOptions.FillAndExpand};
			for (int i = 0; i < pageElements.Count; i++)
			{
				mainLayout.Children.Add(pageElements[i]);
			}
			scrollView.Content = mainLayout;
			Content = scrollView;
			Title = "Report Card Missing";
			NavigationPage.SetBackButtonTitle(this, string.Empty);
		}
		void BuildCustomerServiceInstructions()
		{
			// Starts without text. OnBindingContextChanged sets the text once the view model
			// supplies the phone number.
			_customerServiceInstructions = new Label
			{
				HorizontalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(4, 2),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontFamily = EvroRa.Resources.Fonts.FrutigerBold,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.WordWrap
		   };
		}
		
		private StackLayout BuildCardActions()
		{
			var button = new Button
			{
				BackgroundColor = EvroRa.Resources.Colors.SynevanBlue,
				Text = EvroRa.Resources.Strings.Continue,
				CornerRadius = 4
			};
			// Executes with a null parameter. This relies on _viewModel having been set by a
			// matching binding context.
			button.Clicked += (s, e) =>
			{
				_viewModel.ContinueCommand.Execute(null);
			};
			var stack = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(8, 0, 8, 16),
				Padding = 4,
				Children = { button }
			};
			return stack;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			_viewModel = this.BindingContext as LostPaymentCardViewModelOld;
			// Any other binding context type leaves _viewModel null, so the text and the list stay
			// empty.
			if (_viewModel == null)
			{
				return;
			}
			_customerServiceInstructions.Text = "Use this process to replace cards if your card has been lost or stolen. " +
				"If you have already requested a replacement card, but need further assistance, please call Customer Service " +
				"at " + _viewModel.CustomerServicePhoneNumber + ".";
			_selectedMemberListView.ItemsSource = _viewModel.Members;
			// The height allows 50 units per member, computed in integer math. For example, 3
			// members gives 3 * 100 / 2 = 150.
			_selectedMemberListView.HeightRequest = _viewModel.Members.Count * 100 / 2;
			// Resizes the list when members are added or removed. OnDisappearing removes this
			// handler from the collection.
			this._viewModel.Members.CollectionChanged += items_CollectionChanged;
			// Handles replacement of the whole Members collection, which CollectionChanged on the
			// previous instance would not report.
			this._viewModel.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(LostPaymentCardViewModelOld.Members))
				{
					_selectedMemberListView.ItemsSource = _viewModel.Members;
					_selectedMemberListView.HeightRequest = _viewModel.Members.Count * 100 / 2;
				}
			};
		}

		private void items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Applies the same 50-units-per-member height rule as OnBindingContextChanged.
			_selectedMemberListView.ItemsSource = _viewModel.Members;
			_selectedMemberListView.HeightRequest = _viewModel.Members.Count * 100 / 2;
		}

		protected override void OnDisappearing()
		{
			if (_viewModel != null)
			{
				// Detaches items_CollectionChanged from whichever Members collection the view
				// model holds at this point.
				_viewModel.Members.CollectionChanged -= items_CollectionChanged;
			}
			base.OnDisappearing();
		}
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			// Awaits the view model's appearing work. This requires the binding context to have
			// set _viewModel before the page appears.
			await _viewModel.OnAppearing();
		}

		StackLayout BuildHelpCard()
		{
			BuildCustomerServiceInstructions();
			// The first column sizes to the bell icon, and the star column gives the instruction
			// text the remaining width.
			Grid helpCardGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(40, GridUnitType.Auto) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Added without a position, so the icon lands in column 0, row 0.
			helpCardGrid.Children.Add(
				new EvroRa.Controls.SvgView
				{
					IconFilePath = EvroRa.Resources.SVGPath.BellIcon,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 30,
					WidthRequest = 30
				}
			);
			// Places the instruction label in column 1, row 0, beside the icon.
			helpCardGrid.Children.Add(_customerServiceInstructions, 1, 0);

			var helpCardStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,				
				Children =
				{
					new Frame()
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.StartAndExpand,
						CornerRadius = 4,
						Margin = 8,
						BackgroundColor = Color.White,
						BorderColor = EvroRa.Resources.Colors.DarkGrayForms,
						Content = helpCardGrid,
						HasShadow = false
					},
					new Label()
					{
						Text = "To replace a lost or stolen card, please select the cardholder's name below and click the 'Continue' button. " +
					       "There will be no fee charged to your account.",
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
						Margin = 16
					}
				}
			};
		
			return helpCardStackLayout;
			}

		StackLayout BuildSelectedCardHolderList()
		{
			var selectedCardHolderStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(16,8,16,16),
				Padding = 4,
				Children =
				{
					new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							VerticalOptions = LayoutOptions.Center,
							Children =
							{
								new Label
								{
									HorizontalTextAlignment = TextAlignment.Start,
									Margin = new Thickness(0,4,0,0),
									Text = "Payment Cardholders",
									MaxLines = 1,
									FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
									FontFamily = EvroRa.Resources.Fonts.FrutigerBold,
									HorizontalOptions = LayoutOptions.StartAndExpand,
									VerticalOptions = LayoutOptions.Center
								}
							}
						}
				}
			};
			// Each row is a SelectableCell bound to the item's FullName and Selected properties.
			var selectableCell = new DataTemplate(typeof(SelectableCell));
			selectableCell.SetBinding(SelectableCell.FullNameProperty, "FullName");
			selectableCell.SetBinding(SelectableCell.SelectedProperty, "Selected");
			_selectedMemberListView.VerticalOptions = LayoutOptions.FillAndExpand;
			_selectedMemberListView.ItemTemplate = selectableCell;
			_selectedMemberListView.ItemTapped += (s, e) =>
			{
				// Keeps a single selection by clearing every selected member before marking the
				// tapped one. ToList snapshots the matches before they are changed.
				_viewModel.Members.Where(m => m.Selected).ToList().ForEach(m => m.Selected = false);
				// The tapped item is expected to be a Member, because the list's ItemsSource is
				// the view model's Members.
				var member = e.Item as Member;
				member.Selected = true;
			};
			selectedCardHolderStackLayout.Children.Add(_selectedMemberListView);
			return selectedCardHolderStackLayout;
		}
	}
}
