/*
 * Puts an image and a caption label in a horizontal stack and copies its bindable properties onto
 * them. Checked and both image paths share one refresh, ShowImage, which picks the path for the
 * current state. That way the image is right whichever of the three is set last. The size, text
 * and colour properties are copied straight onto the inner image or label in their change
 * callbacks.
 */
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Check box drawn as an image beside the DefaultText caption. A tap on either flips Checked,
    /// which binds two-way, and swaps the image between CheckedImage and UnCheckedImage.
    /// </summary>
    public class CustomCheckbox : ContentView
    {
        /// <summary>
        /// Gets its Source only through ShowImage, and its size only from ImageHeight and
        /// ImageWidth.
        /// </summary>
        private readonly Image _image;
        private readonly Label _label;

        /// <summary>
        /// Two-way, so the toggle made by a tap is written back to the bound source. Setting the
        /// value it already holds runs no callback and leaves the image alone.
        /// </summary>
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(
            nameof(Checked), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable).ShowImage());

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        /// <summary>
        /// A change to either path re-runs ShowImage. Replacing the path for the state now shown
        /// takes effect at once. Replacing the other path shows only after the next toggle.
        /// </summary>
        public static readonly BindableProperty CheckedImageProperty = BindableProperty.Create(
            nameof(CheckedImage), typeof(string), typeof(CustomCheckbox), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable).ShowImage());

        public string CheckedImage
        {
            get => (string)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public static readonly BindableProperty UnCheckedImageProperty = BindableProperty.Create(
            nameof(UnCheckedImage), typeof(string), typeof(CustomCheckbox), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable).ShowImage());

        public string UnCheckedImage
        {
            get => (string)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }

        /// <summary>
        /// -1 matches the image's own unset size request. Callbacks run only on a change, so this
        /// default never reaches the image, and the image keeps its own sizing until a value is
        /// set.
        /// </summary>
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(
            nameof(ImageHeight), typeof(double), typeof(CustomCheckbox), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable)._image.HeightRequest = (double)newValue);

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(
            nameof(ImageWidth), typeof(double), typeof(CustomCheckbox), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable)._image.WidthRequest = (double)newValue);

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public static readonly BindableProperty DefaultTextProperty = BindableProperty.Create(
            nameof(DefaultText), typeof(string), typeof(CustomCheckbox), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable)._label.Text = (string)newValue);

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        /// <summary>
        /// The label keeps its own font size until this property is first set, because the -1
        /// default never runs the callback. TextColor behaves the same way with Color.Default.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(CustomCheckbox), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable)._label.FontSize = (double)newValue);

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(CustomCheckbox), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCheckbox)bindable)._label.TextColor = (Color)newValue);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// ShowImage is not called here. The image appears once Checked or an image path is set,
        /// because those callbacks call it.
        /// </summary>
        public CustomCheckbox()
        {
            _image = new Image { VerticalOptions = LayoutOptions.Center };
            _label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            // The recognizer is on the whole control, not on the image or the label, so a tap
            // anywhere in it, caption included, toggles the box.
            var tap = new TapGestureRecognizer();
            // Going through the Checked setter runs the change callback, which swaps the image.
            tap.Tapped += (sender, e) => Checked = !Checked;
            GestureRecognizers.Add(tap);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _image, _label }
            };
        }

        private void ShowImage()
        {
            // Reads Checked fresh on each call. Example: with Checked true and CheckedImage set,
            // the checked path is shown; after a tap, Source is set from UnCheckedImage. The
            // string becomes an ImageSource through its implicit conversion.
            _image.Source = Checked ? CheckedImage : UnCheckedImage;
        }
    }
}
