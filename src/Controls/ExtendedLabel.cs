using EvroRa.Enums;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Label with the extra properties the pages set on it: a text style, accessibility hints for
    /// the platform, and a placeholder for the platform to draw while Text is empty.
    /// </summary>
    public class ExtendedLabel : Label
    {
        /// <summary>
        /// Underline draws the text underlined; any other value draws it plain.
        /// </summary>
        public static readonly BindableProperty TextStyleProperty = BindableProperty.Create(
            nameof(TextStyle), typeof(TextStyling), typeof(ExtendedLabel), default(TextStyling),
            propertyChanged: (bindable, oldValue, newValue) =>
                ((ExtendedLabel)bindable).TextDecorations = (TextStyling)newValue == TextStyling.Underline
                    ? TextDecorations.Underline
                    : TextDecorations.None);

        public TextStyling TextStyle
        {
            get => (TextStyling)GetValue(TextStyleProperty);
            set => SetValue(TextStyleProperty, value);
        }

        /// <summary>
        /// Role a screen reader announces for the label, such as "button", "header" or "tabs".
        /// </summary>
        public static readonly BindableProperty AccessibilityTraitsProperty = BindableProperty.Create(
            nameof(AccessibilityTraits), typeof(string), typeof(ExtendedLabel), null);

        public string AccessibilityTraits
        {
            get => (string)GetValue(AccessibilityTraitsProperty);
            set => SetValue(AccessibilityTraitsProperty, value);
        }

        /// <summary>
        /// When it turns true the platform moves the screen reader's focus to this label.
        /// </summary>
        public static readonly BindableProperty AccesibilitySetFocusProperty = BindableProperty.Create(
            nameof(AccesibilitySetFocus), typeof(bool), typeof(ExtendedLabel), false);

        public bool AccesibilitySetFocus
        {
            get => (bool)GetValue(AccesibilitySetFocusProperty);
            set => SetValue(AccesibilitySetFocusProperty, value);
        }

        /// <summary>
        /// Text the platform shows, in PlaceholderColor, while Text is empty.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder), typeof(string), typeof(ExtendedLabel), null);

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(
            nameof(PlaceholderColor), typeof(Color), typeof(ExtendedLabel), Color.Default);

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }
    }
}
