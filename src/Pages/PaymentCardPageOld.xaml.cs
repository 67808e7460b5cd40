/*
 * Builds a payment card screen entirely in code: a white rounded card that shows the cardholder,
 * card number, accounts, a coloured status bubble and three dates, with three tappable action rows
 * below it. The constructor calls BuildCard, which creates the updatable labels and stores them in
 * fields, then BuildCardActions, and puts both inside a vertical scroll view. When a
 * PaymentCardViewModelOld becomes the binding context, a PropertyChanged handler copies each
 * changed view-model property into its matching label, so values change only when the view model
 * raises those events. OnAppearing and the three tap commands pass control on to the view model.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class PaymentCardPageOld : BaseContentPage
    {
        /// <summary>
        /// Set only in OnBindingContextChanged, and null until a PaymentCardViewModelOld is
        /// assigned as BindingContext. The tap commands, the PropertyChanged handler and
        /// OnAppearing all read it when they run, not when the page is built.
        /// </summary>
        PaymentCardViewModelOld _viewModel;

        /// <summary>
        /// Private auto-properties like this one hold the controls that BuildCard creates, so the
        /// PropertyChanged handler can update their text later; this one shows a placeholder
        /// pattern until CardNumber changes.
        /// </summary>
        Label _paymentCardNumber { get; set; }

        Label _cardholderName { get; set; }

        /// <summary>
        /// The status text sits inside _cardStatusBubble, and the handler updates the text and the
        /// bubble's colours together.
        /// </summary>
        Label _cardStatusLabel { get; set; }

        Frame _cardStatusBubble { get; set; }

        /// <summary>
        /// This and the next two date labels start as "N/A" and keep that text until their matching
        /// view-model property is raised.
        /// </summary>
        Label _mailDate { get; set; }

        Label _pinGenerationDate { get; set; }

        Label _cardExpiryDate { get; set; }

        /// <summary>
        /// Starts with no text at all, unlike the date labels, until AccountsOnCard changes.
        /// </summary>
        Label _availableAccountsLabel { get; set; }

        public PaymentCardPageOld()
        {
            // Any content the XAML part sets here is replaced when Content is assigned further
            // down.
            InitializeComponent();

            var scrollView = new ScrollView { Orientation = ScrollOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };

            // List order is screen order: the card comes first, then the action rows. Both
            // builders run here, so every label field exists before any binding context can
            // arrive.
            var widgets = new List<StackLayout>
            {
                BuildCard(),
                BuildCardActions()
            };

            var mainStack = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };

            // Adds each widget in list order, so reordering the list reorders the screen.
            for (int i = 0; i < widgets.Count; i++)
            {
                mainStack.Children.Add(widgets[i]);
            }

            // The scroll view lets the actions stay reachable when the card (270 high plus 32 of
            // frame margin) and the three rows together are taller than the screen.
            scrollView.Content = mainStack;

            Content = scrollView;

            Title = Strings.PaymentCard;
            // An empty string removes the back-button caption that goes with this page, leaving
            // only the arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        /// <summary>
        /// Creates the seven updatable controls, stores them in the fields, and nests them in a
        /// card: an outer stack with the card background colour, then a Frame, then a horizontal
        /// stack with a left and a right column. Each call replaces the field references, so only
        /// the controls from the latest call receive updates; the constructor calls it once.
        /// </summary>
        StackLayout BuildCard()
        {
            // WidthRequest 200 with MaxLines 3 makes a long name wrap inside the left column
            // instead of crowding the right column.
            _cardholderName = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(8, 12, 0, 0),
                Text = "CardHolder Name",
                MaxLines = 3,
                WidthRequest = 200,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = Fonts.FrutigerBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            _cardStatusLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0),
                Text = "Status",
                MaxLines = 1,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = Fonts.FrutigerBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            // Starts green, the colour the handler uses for "Active"; the handler switches it to
            // red for any other status. CornerRadius 12 on a 20-high frame rounds the ends into a
            // pill.
            _cardStatusBubble = new Frame()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 20,
                CornerRadius = 12,
                Margin = 8,
                Padding = 4,
                BackgroundColor = Colors.SynevanGreen,
                BorderColor = Colors.SynevanGreen,
                Content = new StackLayout
                {
                    Children = { _cardStatusLabel }
                }
            };

            // The placeholder is static text; it gets no formatting, and whatever string the view
            // model supplies replaces it as is.
            _paymentCardNumber = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(8, 2, 0, 0),
                Text = "xxxx-xxxx-xxxx-xxxx",
                MaxLines = 1,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            // Value labels allow up to 7 lines, so a long value grows downward in the right column
            // instead of being cut off.
            _cardExpiryDate = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 4, 0, 0),
                Text = "N/A",
                MaxLines = 7,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            _pinGenerationDate = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 4, 0, 0),
                Text = "N/A",
                MaxLines = 7,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            _mailDate = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 4, 0, 0),
                Text = "N/A",
                MaxLines = 7,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            // A Margin of 8 on all sides and no initial Text, so this area is blank until the view
            // model sends AccountsOnCard.
            _availableAccountsLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = 8,
                MaxLines = 7,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            //build card
            var cardStack = new StackLayout
            {
                BackgroundColor = Colors.PaymentCardBackground,
                Children =
                    {
                        new StackLayout
                        {
                            // The inner stack has no options of its own; it only wraps the frame
                            // inside the coloured outer stack.
                            Children =
                            {
                                new Frame()
                                {
                                    // FillAndExpand with 16-unit margins makes the card span the
                                    // page width minus 32. The fixed height of 270 stays the same
                                    // when the content is longer.
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    HeightRequest = 270,
                                    CornerRadius = 24,
                                    Margin = new Thickness(16, 16, 16, 16),
                                    Padding = 8,
                                    HasShadow = true,
                                    BackgroundColor = Color.White,
                                    BorderColor = Color.Gray,
                                    Content = new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children =
                                        {
                                            new StackLayout //left side of card
                                            {
                                                // The left column fills the remaining width, while
                                                // the right column uses EndAndExpand to sit against
                                                // the right edge of the card.
                                                Orientation = StackOrientation.Vertical,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                Children =
                                                {
                                                    _cardholderName,
                                                    new Label()
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        Margin = new Thickness(8, 8, 0, 0),
                                                        Text = "Payment Card #",
                                                        MaxLines = 1,
                                                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                        FontFamily = Fonts.FrutigerBold,
                                                        HorizontalOptions = LayoutOptions.Start,
                                                        VerticalOptions = LayoutOptions.Start
                                                    },
                                                    _paymentCardNumber,
                                                    new Label()
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Start,
                                                        Margin = new Thickness(8, 4, 0, 0),
                                                        Text = "Accounts on Card",
                                                        MaxLines = 1,
                                                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                        FontFamily = Fonts.FrutigerBold,
                                                        HorizontalOptions = LayoutOptions.Start,
                                                        VerticalOptions = LayoutOptions.Start
                                                    },
                                                    _availableAccountsLabel
                                                }
                                            },
                                            new StackLayout //right side of card
                                            {
                                                Orientation = StackOrientation.Vertical,
                                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                Margin = new Thickness(0, 0, 0, 8),
                                                Children =
                                                {
                                                    _cardStatusBubble,
                                                    new Label()
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Start,
                                                        Margin = new Thickness(0, 4, 0, 0),
                                                        Text = "Exp. Date",
                                                        MaxLines = 1,
                                                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                        FontFamily = Fonts.FrutigerBold,
                                                        HorizontalOptions = LayoutOptions.Start,
                                                        VerticalOptions = LayoutOptions.Start
                                                    },
                                                    _cardExpiryDate,
                                                    new Label()
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Start,
                                                        Margin = new Thickness(0, 4, 0, 0),
                                                        Text = "Mailing Date",
                                                        MaxLines = 1,
                                                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                        FontFamily = Fonts.FrutigerBold,
                                                        HorizontalOptions = LayoutOptions.Start,
                                                        VerticalOptions = LayoutOptions.Start
                                                    },
                                                    _mailDate,
                                                    new Label()
                                                    {
                                                        HorizontalTextAlignment = TextAlignment.Start,
                                                        Margin = new Thickness(0, 4, 0, 0),
                                                        Text = "PIN Gen. Date",
                                                        MaxLines = 1,
                                                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                        FontFamily = Fonts.FrutigerBold,
                                                        HorizontalOptions = LayoutOptions.Start,
                                                        VerticalOptions = LayoutOptions.Start
                                                    },
                                                    _pinGenerationDate
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            };

            // The caller adds the returned stack to the page; the label fields are already
            // assigned at this point.
            return cardStack;

        }

        /// <summary>
        /// Builds three rows, each a horizontal stack holding one blue label. The
        /// TapGestureRecognizer is attached to the row stack rather than to the label, so a tap
        /// anywhere in the row's area runs the command. Every row has a 48-unit left indent.
        /// </summary>
        StackLayout BuildCardActions()
        {
            //bottom actions
            return new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                                {
                                    new StackLayout
                                    {
                                        Children = {
                                                new Label
                                                {
                                                    // Label text is hard-coded here, unlike the page
                                                    // title, which comes from Strings.
                                                    Text = "Manage Card Holders",
                                                    HorizontalOptions = LayoutOptions.Start,
                                                    VerticalOptions = LayoutOptions.Center,
                                                    BackgroundColor = Color.White,
                                                    TextColor = Colors.SynevanBlue,
                                                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                }
                                        },
                                        Orientation = StackOrientation.Horizontal,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Margin = new Thickness(48,16,16,16),
                                        GestureRecognizers =
                                        {
                                            new TapGestureRecognizer
                                            {
                                                // The lambda reads _viewModel when the row is
                                                // tapped, so it uses whichever view model is bound
                                                // at that moment. The ?. skips the call if the
                                                // command property is null, and the command is
                                                // executed with a null parameter.
                                                Command = new Command(() => {
                                                    _viewModel.GoToPaymentCardHoldersPageCommand?.Execute(null);
                                                })
                                            }
                                        }
                                    },
                                    new StackLayout
                                    {
                                        Children = {
                                                new Label
                                                {
                                                    // Second row; tapping it runs
                                                    // GoToReplacePaymentCardPageCommand in the same way
                                                    // as the first row.
                                                    Text = "Replace Card",
                                                    HorizontalOptions = LayoutOptions.Start,
                                                    VerticalOptions = LayoutOptions.Center,
                                                    BackgroundColor = Color.White,
                                                    TextColor = Colors.SynevanBlue,
                                                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                }
                                        },
                                        Orientation = StackOrientation.Horizontal,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Margin = new Thickness(48,16,16,16),
                                        GestureRecognizers =
                                        {
                                            new TapGestureRecognizer
                                            {
                                                // The lambda is async but contains no await, so
                                                // Execute runs synchronously on the tap, exactly as
                                                // in the first row.
                                                Command = new Command(async () => {
                                                    _viewModel.GoToReplacePaymentCardPageCommand?.Execute(null);
                                                })
                                            }
                                        }
                                    },
                                    new StackLayout
                                    {
                                        Children = {
                                                new Label
                                                {
                                                    // Third row; this label sets BackgroundColor after
                                                    // FontSize, but its options match the other two
                                                    // rows.
                                                    Text = "Report Card Missing",
                                                    HorizontalOptions = LayoutOptions.Start,
                                                    VerticalOptions = LayoutOptions.Center,
                                                    TextColor = Colors.SynevanBlue,
                                                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                    BackgroundColor = Color.White
                                                }
                                        },
                                        Orientation = StackOrientation.Horizontal,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Margin = new Thickness(48,16,16,16),
                                        GestureRecognizers =
                                        {
                                            new TapGestureRecognizer
                                            {
                                                // Forwards the tap to
                                                // GoToLostPaymentCardPageCommand, with the same
                                                // null-command check as the other rows.
                                                Command = new Command(async () => {
                                                    _viewModel.GoToLostPaymentCardPageCommand?.Execute(null);
                                                }) 
                                            }
                                        }
                                    }
                                }
            };
        }

        /// <summary>
        /// Runs each time BindingContext changes. It stores the new view model and subscribes a
        /// handler that moves each changed property into one control.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Calling the base first keeps the normal binding-context propagation before this page
            // adds its own wiring.
            base.OnBindingContextChanged();

            // The as cast gives null for a context of any other type, and the method then stops
            // below.
            _viewModel = BindingContext as PaymentCardViewModelOld;

            // With no view model, the labels keep their placeholders and nothing is subscribed.
            if (_viewModel == null) { return; }

            // The handler reads values from the _viewModel field, not from sender. Property names
            // with no matching branch are ignored, and each branch returns once its one property
            // is handled.
            _viewModel.PropertyChanged += ((sender, e) =>
            {
                // The field can be set to null by a later binding-context change while this
                // subscription is still attached, so it is checked again on every event.
                if (_viewModel == null) { return; }

                // nameof produces just the member name, here "CardNumber", which is the string the
                // view model sends in PropertyChangedEventArgs.
                if (e.PropertyName == nameof(_viewModel.CardNumber))
                {
                    _paymentCardNumber.Text = _viewModel.CardNumber;
                    return;
                }

                if (e.PropertyName == nameof(_viewModel.CardStatus))
                {
                    _cardStatusLabel.Text = _viewModel.CardStatus;
                    // The comparison is exact and case-sensitive. For example, "Active" gives
                    // green, while "active", "Blocked" or null all give SynevanRedError.
                    _cardStatusBubble.BackgroundColor = _viewModel.CardStatus == "Active" ? Colors.SynevanGreen : Colors.SynevanRedError;
                    // The border repeats the background test so the bubble has no visible outline
                    // in a second colour.
                    _cardStatusBubble.BorderColor = _viewModel.CardStatus == "Active" ? Colors.SynevanGreen : Colors.SynevanRedError;
                    return;
                }

                if (e.PropertyName == nameof(_viewModel.CardExpiry))
                {
                    // Expiry is shown as the string the view model supplies, with no date
                    // formatting here; the same holds for the next two dates.
                    _cardExpiryDate.Text = _viewModel.CardExpiry;
                    return;
                }

                if (e.PropertyName == nameof(_viewModel.MailDate))
                {
                    // Mailing date goes into the right column under the "Mailing Date" heading.
                    _mailDate.Text = _viewModel.MailDate;
                    return;
                }

                if (e.PropertyName == nameof(_viewModel.PinGenerationDate))
                {
                    // The PIN date label is the last child of the right column.
                    _pinGenerationDate.Text = _viewModel.PinGenerationDate;
                    return;
                }

                if (e.PropertyName == nameof(_viewModel.AccountsOnCard))
                {
                    // The accounts text goes straight into the left-column label, which can show
                    // up to 7 lines.
                    _availableAccountsLabel.Text = _viewModel.AccountsOnCard;
                    return;
                }

                if (e.PropertyName == nameof(_viewModel.CardholderName))
                {
                    // The name label wraps to at most 3 lines within its 200-unit width.
                    _cardholderName.Text = _viewModel.CardholderName;
                    return;
                }
            });
        }

        /// <summary>
        /// async void, so the page does not wait for this method. Any data the view model's
        /// OnAppearing produces reaches the screen only through the PropertyChanged handler
        /// subscribed in OnBindingContextChanged.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Passes the appearing event on to the view model, which happens on every appearance,
            // including each return to this page.
            await _viewModel.OnAppearing();
        }
    }
}
