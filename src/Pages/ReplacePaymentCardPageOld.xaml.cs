/*
 * Builds a page, entirely in code, for replacing a damaged payment card. The page has three
 * sections: a help card with customer-service text and a price line, a list of cardholders that
 * allows one selection, and a submit button. The constructor stacks these three sections inside a
 * vertical scroll view. When the binding context becomes a ReplacePaymentCardViewModelOld, the
 * page fills in its text from the view model and binds the list to its Members collection. It then
 * keeps the list's contents and height in step with collection and property changes, and the
 * submit button runs the view model's ContinueCommand.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using EvroRa.ViewModel;
using EvroRa.Resources;
using EvroRa.Controls;
using EvroRa.Common;

namespace EvroRa.Pages
{
    public partial class ReplacePaymentCardPageOld : BaseContentPage
    {
        /// <summary>
        /// Set only in OnBindingContextChanged, and null until the binding context is a
        /// ReplacePaymentCardViewModelOld; the tap, click and appearing handlers all read it.
        /// </summary>
        ReplacePaymentCardViewModelOld _viewModel;
        /// <summary>
        /// Created in the constructor before BuildSelectedCardHolderList configures it, so the
        /// builder and OnBindingContextChanged work on the same instance.
        /// </summary>
        ListView _selectedMemberListView;
        /// <summary>
        /// Created by BuildHelpCard; OnBindingContextChanged writes to it, so it must exist before
        /// a view model is attached.
        /// </summary>
        Label _priceStatement;
        Label _customerServiceInstructions;

        public ReplacePaymentCardPageOld()
        {
            InitializeComponent();

            var scrollView = new ScrollView(){ Orientation = ScrollOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };

            // RecycleElement reuses cells as rows scroll, so SelectableCell contents come only
            // from the bindings set on the template.
            _selectedMemberListView = new ListView(ListViewCachingStrategy.RecycleElement);

            // The order of this list is the top-to-bottom order on screen. BuildHelpCard must run
            // first because it creates the two labels that OnBindingContextChanged later fills.
            List<StackLayout> stackLayoutOrder = new List<StackLayout>() { BuildHelpCard(), BuildSelectedCardHolderList(), BuildCardActions() };

            var scrollViewStackLayout = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

            for ( int i = 0; i < stackLayoutOrder.Count; i++)
            {
                scrollViewStackLayout.Children.Add(stackLayoutOrder[i]);
            }

            scrollView.Content = scrollViewStackLayout;
            Content = scrollView;

            Title = "Replace Payment Card";
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        /// <summary>
        /// Only creates the label. Its text is set once a view model arrives, and BuildHelpCard
        /// places it in the framed grid next to the bell icon.
        /// </summary>
        void BuildCustomerServiceInstructions()
        {
            _customerServiceInstructions = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(40, 2, 4, 2),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = Fonts.FrutigerBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
        }

        StackLayout BuildCardActions()
        {
            var submitButton = new Button()
            {
                CornerRadius = 4,
                BackgroundColor = Colors.SynevanBlue,
                Text = Strings.Submit
            };

            // Submission is delegated entirely to the view model; the button keeps no state of its
            // own.
            submitButton.Clicked += (s, e) => { _viewModel.ContinueCommand.Execute(null); };

            var cardActions = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(8, 0, 8, 16),
                Padding = 4.0
            };

            cardActions.Children.Add(submitButton);

            return cardActions;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context of any other type leaves _viewModel null, and the method returns without
            // filling the page.
            _viewModel = BindingContext as ReplacePaymentCardViewModelOld;

            if (_viewModel == null)
            {
                return;
            }

            // The phone number is read once here, so later changes to CustomerServicePhoneNumber
            // do not update this text.
            _customerServiceInstructions.Text = "Use this process only to replace cards which have been physically damaged and are unusable. " +
                $"Please call Customer Service at { _viewModel.CustomerServicePhoneNumber } immediately to report a lost or stolen card.";

            _selectedMemberListView.ItemsSource = _viewModel.Members;
            // Each member gets 50 units of height, so 3 members give 3 * 100 / 2 = 150. The
            // arithmetic is integer, and an empty collection yields 0.
            _selectedMemberListView.HeightRequest = (_viewModel.Members.Count * 100) / 2;

            // Adding or removing members in the same collection changes the count, so the height
            // is recomputed here and ItemsSource is reassigned.
            _viewModel.Members.CollectionChanged += (sender, e) =>
            {
                _selectedMemberListView.ItemsSource = _viewModel.Members;
                _selectedMemberListView.HeightRequest = (_viewModel.Members.Count * 100) / 2;
            };

            // Covers the view model raising a change notification for Members as a whole, such as
            // when it assigns a new collection.
            _viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_viewModel.Members))
                {
                    _selectedMemberListView.ItemsSource = _viewModel.Members;
                    _selectedMemberListView.HeightRequest = (_viewModel.Members.Count * 100) / 2;
                }
            };

            // Appends to the instruction sentence set in BuildHelpCard, so the price sentence
            // follows it in the same label.
            _priceStatement.Text += $"It will charge {_viewModel.CardReplacementCost} to your Account.";
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Lets the view model load or refresh its data each time the page is shown; the base
            // implementation is called first.
            await _viewModel.OnAppearing();
        }

        StackLayout BuildHelpCard()
        {
            // Must run before the Grid below is built, because the Grid adds
            // _customerServiceInstructions as a child.
            BuildCustomerServiceInstructions();

            _priceStatement = new Label()
            {
                Text = "To replace a damaged card, please select the cardholder's name below and click the 'Continue' button.",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = 16,
            };

            var svg = new SvgView()
            {
                IconFilePath = SVGPath.BellIcon,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30,
            };

            var contentStackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The Grid has no row or column definitions, so the icon and the label share one cell.
            // The label's left margin of 40 keeps its text clear of the 30-wide icon.
            contentStackLayout.Children.Add(new Frame()
            {
                Content = new Grid()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        svg,
                        _customerServiceInstructions
                    },
                },
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                CornerRadius = 4,
                Margin = 8,
                BackgroundColor = Color.White,
                BorderColor = Colors.DarkGrayForms
            });

            contentStackLayout.Children.Add(_priceStatement);

            return contentStackLayout;
        }

        StackLayout BuildSelectedCardHolderList()
        {
            var parentStackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(16, 8, 16, 16),
                Padding = 4.0
            };

            parentStackLayout.Children.Add(new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label()
                    {
                        HorizontalTextAlignment = TextAlignment.Start,
                        Margin = new Thickness(0, 4, 0, 0),
                        Text = "Payment Cardholders",
                        MaxLines = 1,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        FontFamily = Fonts.FrutigerBold,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    },
                }
            });

            // Each row is a SelectableCell whose FullName and Selected properties bind to the
            // member's properties of the same names.
            var selectMemberDataTemplate = new DataTemplate(typeof(SelectableCell));

            selectMemberDataTemplate.SetBinding(SelectableCell.FullNameProperty, "FullName");
            selectMemberDataTemplate.SetBinding(SelectableCell.SelectedProperty, "Selected");

            _selectedMemberListView.VerticalOptions = LayoutOptions.FillAndExpand;
            _selectedMemberListView.ItemTemplate = selectMemberDataTemplate;

            // Enforces single selection: every selected member is cleared before the tapped one is
            // marked, so afterwards only the tapped member has Selected set. The cells show the
            // change through their Selected binding.
            _selectedMemberListView.ItemTapped += (s, e) =>
            {
                foreach (var member in _viewModel.Members.Where(m => m.Selected))
                {
                    member.Selected = false;
                }

                var selectedItem = e.Item as Member;

                selectedItem.Selected = true;
            };

            parentStackLayout.Children.Add(_selectedMemberListView);

            return parentStackLayout;
        }
    }
}
