using Xamarin.Forms;

namespace EvroRa.Controls.Extended
{
    /// <summary>
    /// Image with the accessibility role and font size the pages give the platform for it.
    /// </summary>
    public class ExtendedImage : Image
    {
        /// <summary>
        /// Role a screen reader announces for the image, such as "button".
        /// </summary>
        public static readonly BindableProperty AccessibilityTraitsProperty = BindableProperty.Create(
            nameof(AccessibilityTraits), typeof(string), typeof(ExtendedImage), null);

        public string AccessibilityTraits
        {
            get => (string)GetValue(AccessibilityTraitsProperty);
            set => SetValue(AccessibilityTraitsProperty, value);
        }

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(ExtendedImage), -1d);

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }
}
