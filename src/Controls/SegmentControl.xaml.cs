/*
 * Shows up to eleven toggle buttons in four stacked horizontal rows holding three, three, three
 * and two buttons, and keeps one optional selection in SelectedIndex, where 0 means none and 1 to
 * 11 name a button. Tapping a button sets SelectedIndex to its number, or back to 0 if it was
 * already selected. OnPropertyChanged turns each label property into its button's text and
 * visibility, and turns a SelectedIndex change into a FilterState call that colours the chosen
 * button. The constructor builds every button before that handler needs them, and it must keep
 * doing so because the handler reads the button fields directly.
 */
using System;
using EvroRa.Controls.Extended;
using EvroRa.Resources;
using EvroRa.Services.Interface;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    public partial class SegmentControl : Grid
    {

        /// <summary>
        /// Holds the current selection and binds two-way, so a tap updates the bound source as
        /// well. The default is 0, which FilterState treats as nothing selected; only 1 to 11
        /// highlight a button.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
    BindableProperty.Create(
        nameof(SelectedIndex),
        typeof(int),
        typeof(SegmentControl),
        0,
        Xamarin.Forms.BindingMode.TwoWay);


        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Label for the first button. A null or empty value hides that button, and any other value
        /// shows it with this text. The default of "" keeps the button hidden until a label
        /// arrives.
        /// </summary>
        public static readonly BindableProperty FirstIndexNameProperty =
    BindableProperty.Create(
        nameof(FirstIndexName),
        typeof(string),
        typeof(SegmentControl),
        "",
        Xamarin.Forms.BindingMode.OneWay);


        public string FirstIndexName
        {
            get { return (string)GetValue(FirstIndexNameProperty); }
            set { SetValue(FirstIndexNameProperty, value); }
        }



        /// <summary>
        /// Label for the second button, first row. It follows the same hide-on-empty rule as the
        /// other label properties.
        /// </summary>
        public static readonly BindableProperty SecondIndexNameProperty =
    BindableProperty.Create(
        nameof(SecondIndexName),
        typeof(string),
        typeof(SegmentControl),
        "",
        Xamarin.Forms.BindingMode.OneWay);


        public string SecondIndexName
        {
            get { return (string)GetValue(SecondIndexNameProperty); }
            set { SetValue(SecondIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the third button, the last one in the first row.
        /// </summary>
        public static readonly BindableProperty ThirdIndexNameProperty =
    BindableProperty.Create(
        nameof(ThirdIndexName),
        typeof(string),
        typeof(SegmentControl),
        "",
        Xamarin.Forms.BindingMode.OneWay);


        public string ThirdIndexName
        {
            get { return (string)GetValue(ThirdIndexNameProperty); }
            set { SetValue(ThirdIndexNameProperty, value); }
        }

        /// <summary>
        /// Label for the fourth button, the first one in the second row.
        /// </summary>
        public static readonly BindableProperty FourIndexNameProperty =
    BindableProperty.Create(
        nameof(FourIndexName),
        typeof(string),
        typeof(SegmentControl),
        "",
        Xamarin.Forms.BindingMode.OneWay);


        public string FourIndexName
        {
            get { return (string)GetValue(FourIndexNameProperty); }
            set { SetValue(FourIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the fifth button. The activate handler also toggles this same index.
        /// </summary>
        public static readonly BindableProperty FiveIndexNameProperty =
    BindableProperty.Create(
        nameof(FiveIndexName),
        typeof(string),
        typeof(SegmentControl),
        "",
        Xamarin.Forms.BindingMode.OneWay);


        public string FiveIndexName
        {
            get { return (string)GetValue(FiveIndexNameProperty); }
            set { SetValue(FiveIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the sixth button. When it changes, its "..." is also rewritten for the
        /// screen-reader name, as handled in OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty SixIndexNameProperty =
BindableProperty.Create(
nameof(SixIndexName),
typeof(string),
typeof(SegmentControl),
"",
Xamarin.Forms.BindingMode.OneWay);


        public string SixIndexName
        {
            get { return (string)GetValue(SixIndexNameProperty); }
            set { SetValue(SixIndexNameProperty, value); }
        }

        /// <summary>
        /// Label for the seventh button. Its screen-reader name is derived the same way as the
        /// sixth button's.
        /// </summary>
        public static readonly BindableProperty SevenIndexNameProperty =
BindableProperty.Create(
nameof(SevenIndexName),
typeof(string),
typeof(SegmentControl),
"",
Xamarin.Forms.BindingMode.OneWay);


        public string SevenIndexName
        {
            get { return (string)GetValue(SevenIndexNameProperty); }
            set { SetValue(SevenIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the eighth button, second row from the bottom.
        /// </summary>
        public static readonly BindableProperty EightIndexNameProperty =
BindableProperty.Create(
nameof(EightIndexName),
typeof(string),
typeof(SegmentControl),
"",
Xamarin.Forms.BindingMode.OneWay);


        public string EightIndexName
        {
            get { return (string)GetValue(EightIndexNameProperty); }
            set { SetValue(EightIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the ninth button, the last one in the third row.
        /// </summary>
        public static readonly BindableProperty NineIndexNameProperty =
BindableProperty.Create(
nameof(NineIndexName),
typeof(string),
typeof(SegmentControl),
"",
Xamarin.Forms.BindingMode.OneWay);


        public string NineIndexName
        {
            get { return (string)GetValue(NineIndexNameProperty); }
            set { SetValue(NineIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the tenth button, the first one in the fourth row.
        /// </summary>
        public static readonly BindableProperty TenIndexNameProperty =
BindableProperty.Create(
nameof(TenIndexName),
typeof(string),
typeof(SegmentControl),
"",
Xamarin.Forms.BindingMode.OneWay);


        public string TenIndexName
        {
            get { return (string)GetValue(TenIndexNameProperty); }
            set { SetValue(TenIndexNameProperty, value); }
        }


        /// <summary>
        /// Label for the eleventh button, the last one. The fourth row holds only this button and
        /// the tenth.
        /// </summary>
        public static readonly BindableProperty ElevenIndexNameProperty =
BindableProperty.Create(
nameof(ElevenIndexName),
typeof(string),
typeof(SegmentControl),
"",
Xamarin.Forms.BindingMode.OneWay);


        public string ElevenIndexName
        {
            get { return (string)GetValue(ElevenIndexNameProperty); }
            set { SetValue(ElevenIndexNameProperty, value); }
        }





        /// <summary>
        /// The eleven buttons are assigned once in the constructor. OnPropertyChanged and
        /// FilterState address them directly by field, so button N always stands for SelectedIndex
        /// N.
        /// </summary>
        Button button1;
        Button button2;
        Button button3;
        Button button4;
        Button button5;
        Button button6;
        Button button7;
        Button button8;
        Button button9;
        Button button10;
        Button button11;
        /// <summary>
        /// Builds one unselected segment button. The font is small on phones and medium on tablets,
        /// and the height is fixed at 30. The button starts with FirstIndexName's current value as
        /// text, and OnPropertyChanged later replaces that text with the button's own label.
        /// </summary>
        private Button createButton()
        {
            var fontSize = FontSizes.FontSizeSmall1;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontSize = FontSizes.FontSizeMedium2;
            }
            var button = new Button
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30,
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = fontSize,
                TextColor = Color.RoyalBlue,
                Text = FirstIndexName,
                CornerRadius = 5

            };

            AutomationProperties.SetIsInAccessibleTree(button, true);

            // On Android only, the button's width is recomputed every time its text changes. The
            // width comes from a platform text-measuring service plus 5 units of slack. For
            // example, a measured width of 60 gives a WidthRequest of 65.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                button.PropertyChanged += (sender, e) =>
                {
                    // Only Text changes resize the button. Colour and visibility changes from
                    // FilterState raise PropertyChanged as well, but they are ignored here.
                    if (e.PropertyName.Equals("Text"))
                    {
                        var btn = (Button)sender;
                        var service = DependencyService.Get<ICalculateTextWidth>();
                        btn.WidthRequest = service.CalculateWidth((btn.Text)) + 5;
                    }
                };
            }
            return button;
        }
        /// <summary>
        /// Builds the fixed-height wrapper that holds exactly one button inside a row.
        /// </summary>
        private Grid createGrid()
        {
            var width = 150;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                width *= 2;
            }
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Start
            };

            return grid;
        }
        /// <summary>
        /// Builds one row of buttons. Rows are not placed in separate grid rows; they all share the
        /// control's first cell and are pushed apart only by their top margin.
        /// </summary>
        private StackLayout createHorizontalStackLayout(int marginLeft, int marginTop, int marginRight, int marginBottom)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(marginLeft, marginTop, marginRight, marginBottom),
                Spacing = 15
            };

            return layout;
        }


        /// <summary>
        /// Builds the four rows, creates the eleven buttons, wires their toggle handlers, and
        /// applies the starting highlight and visibility. The buttons must exist before FilterState
        /// runs and before any later label or SelectedIndex change reaches OnPropertyChanged.
        /// </summary>
        public SegmentControl()
        {
            SelectedIndex = 0;
            StackLayout private_layout;

            private_layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 15,
                HorizontalOptions = LayoutOptions.Start
            };


            // Row spacing step n. Row k gets a top margin of n times k, counting from k = 0. On a
            // phone n is 28, giving offsets 0, 28, 56 and 84. On a tablet n is 25, giving 0, 25,
            // 50 and 75.
            var n = 28;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                n = 25;
            }

            var stackLayout1 = createHorizontalStackLayout(0, 0, 0, 0);
            var stackLayout2 = createHorizontalStackLayout(0, n, 0, 0);
            var stackLayout3 = createHorizontalStackLayout(0, n * 2, 0, 0);
            var stackLayout4 = createHorizontalStackLayout(0, n * 3, 0, 0);
            var grid1 = createGrid();
            var grid2 = createGrid();
            var grid3 = createGrid();
            var grid4 = createGrid();
            var grid5 = createGrid();
            var grid6 = createGrid();
            var grid7 = createGrid();
            var grid8 = createGrid();
            var grid9 = createGrid();
            var grid10 = createGrid();
            var grid11 = createGrid();
            button1 = createButton();
            button2 = createButton();
            button3 = createButton();
            button4 = createButton();
            button5 = createButton();
            button6 = createButton();
            button7 = createButton();
            button8 = createButton();
            button9 = createButton();
            button10 = createButton();
            button11 = createButton();
            // Each handler toggles its own number in and out of SelectedIndex. Starting from
            // SelectedIndex 3, tapping button1 selects 1, and tapping it again returns to 0. The
            // property change then reaches FilterState through OnPropertyChanged.
            button1.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 1)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 1;
                }
            };

            // Toggles selection 2 on or off. Tapping while another index is selected replaces that
            // selection with 2.
            button2.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 2)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 2;
                }
            };

            // Toggles selection 3 on or off in the same way.
            button3.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 3)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 3;
                }
            };

            // Toggles selection 4. This is the first button of the second row.
            button4.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 4)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 4;
                }
            };


            // Toggles selection 5. It behaves the same way as the activate handler.
            button5.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 5)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 5;
                }
            };


            // Toggles selection 6.
            button6.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 6)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 6;
                }
            };


            // Toggles selection 7.
            button7.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 7)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 7;
                }
            };


            // Toggles selection 8.
            button8.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 8)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 8;
                }
            };




            // Toggles selection 9, the last button of the third row.
            button9.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 9)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 9;
                }
            };

            // Toggles selection 10, the first button of the fourth row.
            button10.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 10)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 10;
                }
            };



            // Toggles selection 11, the last button. Values above 11 have no button and no
            // highlight.
            button11.Clicked += (sender, e) =>
            {
                if (SelectedIndex == 11)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = 11;
                }
            };


            // Each button sits alone in its own wrapper grid, in the same order as its index.
            grid1.Children.Add(button1);
            grid2.Children.Add(button2);
            grid3.Children.Add(button3);
            grid4.Children.Add(button4);
            grid5.Children.Add(button5);
            grid6.Children.Add(button6);
            grid7.Children.Add(button7);
            grid8.Children.Add(button8);
            grid9.Children.Add(button9);
            grid10.Children.Add(button10);
            grid11.Children.Add(button11);



            // Rows are filled three, three, three and two: buttons 1–3, 4–6, 7–9 and 10–11.
            stackLayout1.Children.Add(grid1);
            stackLayout1.Children.Add(grid2);
            stackLayout1.Children.Add(grid3);
            stackLayout2.Children.Add(grid4);
            stackLayout2.Children.Add(grid5);
            stackLayout2.Children.Add(grid6);
            stackLayout3.Children.Add(grid7);
            stackLayout3.Children.Add(grid8);
            stackLayout3.Children.Add(grid9);
            stackLayout4.Children.Add(grid10);
            stackLayout4.Children.Add(grid11);

            // All five children land in the control's single cell. The empty vertical layout adds
            // nothing visible, and the rows overlap except where their top margins separate them.
            Children.Add(private_layout);
            Children.Add(stackLayout1);
            Children.Add(stackLayout2);
            Children.Add(stackLayout3);
            Children.Add(stackLayout4);
            
            // Paints the starting state. With SelectedIndex at 0, every button ends up transparent
            // with blue text and no help text.
            FilterState(SelectedIndex);

            // The label properties still hold their "" defaults at this point, so these checks
            // hide every button. Each one becomes visible only when OnPropertyChanged later
            // receives a non-empty label.
            if (string.IsNullOrEmpty(FirstIndexName))
            {
                button1.IsVisible = false;
            }
            else
            {
                button1.IsVisible = true;
            }

            if (string.IsNullOrEmpty(SecondIndexName))
            {
                button2.IsVisible = false;
            }
            else
            {
                button2.IsVisible = true;
            }

            if (string.IsNullOrEmpty(ThirdIndexName))
            {
                button3.IsVisible = false;
            }
            else
            {
                button3.IsVisible = true;
            }

            if (string.IsNullOrEmpty(FourIndexName))
            {
                button4.IsVisible = false;
            }
            else
            {
                button4.IsVisible = true;
            }

            if (string.IsNullOrEmpty(FiveIndexName))
            {
                button5.IsVisible = false;
            }
            else
            {
                button5.IsVisible = true;
            }


            if (string.IsNullOrEmpty(SixIndexName))
            {
                button6.IsVisible = false;
            }
            else
            {
                button6.IsVisible = true;
            }

            if (string.IsNullOrEmpty(SevenIndexName))
            {
                button7.IsVisible = false;
            }
            else
            {
                button7.IsVisible = true;
            }

            if (string.IsNullOrEmpty(EightIndexName))
            {
                button8.IsVisible = false;
            }
            else
            {
                button8.IsVisible = true;
            }


            if (string.IsNullOrEmpty(NineIndexName))
            {
                button9.IsVisible = false;
            }
            else
            {
                button9.IsVisible = true;
            }

            if (string.IsNullOrEmpty(TenIndexName))
            {
                button10.IsVisible = false;
            }
            else
            {
                button10.IsVisible = true;
            }

            if (string.IsNullOrEmpty(ElevenIndexName))
            {
                button11.IsVisible = false;
            }
            else
            {
                button11.IsVisible = true;
            }
        }
        /// <summary>
        /// Toggles index 5 the same way as button5's own click handler. It selects 5, or clears
        /// back to 0 if 5 was already selected.
        /// </summary>
        private void activate(object sender, EventArgs e)
        {
            if (SelectedIndex == 5)
            {
                SelectedIndex = 0;
            }
            else
            {
                SelectedIndex = 5;
            }
        }

        /// <summary>
        /// Routes each property change to the matching button. A label change updates that button's
        /// visibility first and its text afterwards. A SelectedIndex change repaints every button
        /// through FilterState. Because the button fields are dereferenced here, any label or
        /// SelectedIndex change that arrives while they are still unset would throw.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);



            // Each of these blocks shows or hides one button when its label changes. An empty or
            // null label hides the button but keeps its slot in the row.
            if (propertyName == nameof(FirstIndexName))
            {
                if (string.IsNullOrEmpty(FirstIndexName))
                {
                    button1.IsVisible = false;
                }
                else
                {
                    button1.IsVisible = true;
                }
            }

            if (propertyName == nameof(SecondIndexName))
            {
                if (string.IsNullOrEmpty(SecondIndexName))
                {
                    button2.IsVisible = false;
                }
                else
                {
                    button2.IsVisible = true;
                }
            }

            if (propertyName == nameof(ThirdIndexName))
            {
                if (string.IsNullOrEmpty(ThirdIndexName))
                {
                    button3.IsVisible = false;
                }
                else
                {
                    button3.IsVisible = true;
                }
            }

            if (propertyName == nameof(FourIndexName))
            {
                if (string.IsNullOrEmpty(FourIndexName))
                {
                    button4.IsVisible = false;
                }
                else
                {
                    button4.IsVisible = true;
                }
            }

            if (propertyName == nameof(FiveIndexName))
            {
                if (string.IsNullOrEmpty(FiveIndexName))
                {
                    button5.IsVisible = false;
                }
                else
                {
                    button5.IsVisible = true;
                }
            }


            if (propertyName == nameof(SixIndexName))
            {
                if (string.IsNullOrEmpty(SixIndexName))
                {
                    button6.IsVisible = false;
                }
                else
                {
                    button6.IsVisible = true;
                }
            }

            if (propertyName == nameof(SevenIndexName))
            {
                if (string.IsNullOrEmpty(SevenIndexName))
                {
                    button7.IsVisible = false;
                }
                else
                {
                    button7.IsVisible = true;
                }
            }

            if (propertyName == nameof(EightIndexName))
            {
                if (string.IsNullOrEmpty(EightIndexName))
                {
                    button8.IsVisible = false;
                }
                else
                {
                    button8.IsVisible = true;
                }
            }


            if (propertyName == nameof(NineIndexName))
            {
                if (string.IsNullOrEmpty(NineIndexName))
                {
                    button9.IsVisible = false;
                }
                else
                {
                    button9.IsVisible = true;
                }
            }

            if (propertyName == nameof(TenIndexName))
            {
                if (string.IsNullOrEmpty(TenIndexName))
                {
                    button10.IsVisible = false;
                }
                else
                {
                    button10.IsVisible = true;
                }
            }

            if (propertyName == nameof(ElevenIndexName))
            {
                if (string.IsNullOrEmpty(ElevenIndexName))
                {
                    button11.IsVisible = false;
                }
                else
                {
                    button11.IsVisible = true;
                }
            }



            // Repaints the selection whenever SelectedIndex changes, whether the change comes from
            // a tap or from the bound source.
            if (propertyName == nameof(SelectedIndex))
            {
                FilterState(SelectedIndex);
            }

            // Copies the new label into the button's text. On Android, this text change triggers
            // the width recalculation set up in createButton.
            if (propertyName == nameof(FirstIndexName))
            {
                button1.Text = FirstIndexName;
            }

            if (propertyName == nameof(SecondIndexName))
            {
                button2.Text = SecondIndexName;
            }

            if (propertyName == nameof(ThirdIndexName))
            {
                button3.Text = ThirdIndexName;
            }

            if (propertyName == nameof(FourIndexName))
            {
                button4.Text = FourIndexName;
            }

            if (propertyName == nameof(FiveIndexName))
            {
                button5.Text = FiveIndexName;
            }


            if (propertyName == nameof(SixIndexName))
            {
                button6.Text = SixIndexName;
                // Screen readers get a name where "..." is replaced with " Date", so "From..." is
                // read as "From Date". The null-conditional keeps a null label from throwing and
                // passes null as the name.
                AutomationProperties.SetName(button6, SixIndexName?.Replace("...", " Date"));
            }

            if (propertyName == nameof(SevenIndexName))
            {
                button7.Text = SevenIndexName;
                // Same screen-reader naming as the sixth button, applied to the seventh.
                AutomationProperties.SetName(button7, SevenIndexName?.Replace("...", " Date"));
            }

            if (propertyName == nameof(EightIndexName))
            {
                button8.Text = EightIndexName;
            }


            if (propertyName == nameof(NineIndexName))
            {
                button9.Text = NineIndexName;
            }

            if (propertyName == nameof(TenIndexName))
            {
                button10.Text = TenIndexName;
            }

            if (propertyName == nameof(ElevenIndexName))
            {
                button11.Text = ElevenIndexName;
            }

        }


        /// <summary>
        /// Resets every button to transparent, BlueForms text and empty help text, then inverts the
        /// colours of only the chosen button and marks it "Selected" for accessibility. Any value
        /// outside 1 to 11, including 0, matches no case and leaves every button plain, so at most
        /// one button is ever highlighted.
        /// </summary>
        public void FilterState(int selectedIndex)
        {
            button1.BackgroundColor = Color.Transparent;
            button2.BackgroundColor = Color.Transparent;
            button3.BackgroundColor = Color.Transparent;
            button4.BackgroundColor = Color.Transparent;
            button5.BackgroundColor = Color.Transparent;
            button6.BackgroundColor = Color.Transparent;
            button7.BackgroundColor = Color.Transparent;
            button8.BackgroundColor = Color.Transparent;
            button9.BackgroundColor = Color.Transparent;
            button10.BackgroundColor = Color.Transparent;
            button11.BackgroundColor = Color.Transparent;


            button1.TextColor = Colors.BlueForms;
            button2.TextColor = Colors.BlueForms;
            button3.TextColor = Colors.BlueForms;
            button4.TextColor = Colors.BlueForms;
            button5.TextColor = Colors.BlueForms;
            button6.TextColor = Colors.BlueForms;
            button7.TextColor = Colors.BlueForms;
            button8.TextColor = Colors.BlueForms;
            button9.TextColor = Colors.BlueForms;
            button10.TextColor = Colors.BlueForms;
            button11.TextColor = Colors.BlueForms;

            // Clears the help text so that a button deselected earlier stops being announced as
            // selected.
            AutomationProperties.SetHelpText(button1, string.Empty);
            AutomationProperties.SetHelpText(button2, string.Empty);
            AutomationProperties.SetHelpText(button3, string.Empty);
            AutomationProperties.SetHelpText(button4, string.Empty);
            AutomationProperties.SetHelpText(button5, string.Empty);
            AutomationProperties.SetHelpText(button6, string.Empty);
            AutomationProperties.SetHelpText(button7, string.Empty);
            AutomationProperties.SetHelpText(button8, string.Empty);
            AutomationProperties.SetHelpText(button9, string.Empty);
            AutomationProperties.SetHelpText(button10, string.Empty);
            AutomationProperties.SetHelpText(button11, string.Empty);
            // Exactly one case runs for 1 to 11. Each case swaps the colours to a BlueForms
            // background with white text and sets the help text to "Selected".
            switch (selectedIndex)
            {
                case 1:
                    button1.BackgroundColor = Colors.BlueForms;
                    button1.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button1, "Selected");
                    break;
                case 2:
                    button2.BackgroundColor = Colors.BlueForms;
                    button2.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button2, "Selected");
                    break;
                case 3:
                    button3.BackgroundColor = Colors.BlueForms;
                    button3.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button3, "Selected");
                    break;
                case 4:
                    button4.BackgroundColor = Colors.BlueForms;
                    button4.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button4, "Selected");
                    break;
                case 5:
                    button5.BackgroundColor = Colors.BlueForms;
                    button5.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button5, "Selected");
                    break;
                case 6:
                    button6.BackgroundColor = Colors.BlueForms;
                    button6.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button6, "Selected");
                    break;
                case 7:
                    button7.BackgroundColor = Colors.BlueForms;
                    button7.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button7, "Selected");
                    break;
                case 8:
                    button8.BackgroundColor = Colors.BlueForms;
                    button8.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button8, "Selected");
                    break;
                case 9:
                    button9.BackgroundColor = Colors.BlueForms;
                    button9.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button9, "Selected");
                    break;
                case 10:
                    button10.BackgroundColor = Colors.BlueForms;
                    button10.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button10, "Selected");
                    break;
                case 11:
                    button11.BackgroundColor = Colors.BlueForms;
                    button11.TextColor = Color.White;
                    AutomationProperties.SetHelpText(button11, "Selected");
                    break;
            }
        }
    }
}
