using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Frame around one input control, an entry or a picker, with an optional icon glyph beside
    /// it, such as the down chevron of a picker. Its look comes from the style set on it.
    /// </summary>
    public class InputWrapper : ContentView
    {
        private readonly Grid _grid;
        private readonly Label _icon;

        public static readonly BindableProperty InputControlProperty = BindableProperty.Create(
            nameof(InputControl), typeof(View), typeof(InputWrapper), null,
            propertyChanged: (bindable, oldValue, newValue) => ((InputWrapper)bindable).Arrange());

        public View InputControl
        {
            get => (View)GetValue(InputControlProperty);
            set => SetValue(InputControlProperty, value);
        }

        public static readonly BindableProperty AdornmentProperty = BindableProperty.Create(
            nameof(Adornment), typeof(InputAdornment), typeof(InputWrapper), InputAdornment.None,
            propertyChanged: (bindable, oldValue, newValue) => ((InputWrapper)bindable).Arrange());

        public InputAdornment Adornment
        {
            get => (InputAdornment)GetValue(AdornmentProperty);
            set => SetValue(AdornmentProperty, value);
        }

        /// <summary>
        /// A glyph of the FontAwesome icon font.
        /// </summary>
        public static readonly BindableProperty AdornmentIconProperty = BindableProperty.Create(
            nameof(AdornmentIcon), typeof(string), typeof(InputWrapper), null,
            propertyChanged: (bindable, oldValue, newValue) => ((InputWrapper)bindable)._icon.Text = (string)newValue);

        public string AdornmentIcon
        {
            get => (string)GetValue(AdornmentIconProperty);
            set => SetValue(AdornmentIconProperty, value);
        }

        public InputWrapper()
        {
            _icon = new Label
            {
                FontFamily = "FontAwesome-Solid",
                VerticalOptions = LayoutOptions.Center
            };
            AutomationProperties.SetIsInAccessibleTree(_icon, false);

            _grid = new Grid
            {
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            Content = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(10, 0),
                Content = _grid
            };
        }

        /// <summary>
        /// The input control takes the middle column; the icon goes in the first or last column as
        /// Adornment says.
        /// </summary>
        private void Arrange()
        {
            _grid.Children.Clear();

            if (InputControl != null)
            {
                _grid.Children.Add(InputControl, 1, 0);
            }

            if (Adornment != InputAdornment.None)
            {
                _grid.Children.Add(_icon, Adornment == InputAdornment.Start ? 0 : 2, 0);
            }
        }
    }
}
