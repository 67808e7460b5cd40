using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Button whose text may wrap or truncate as TextLineBreakMode says; the platform applies it.
    /// </summary>
    public class ExtendedButton : Button
    {
        public static readonly BindableProperty TextLineBreakModeProperty = BindableProperty.Create(
            nameof(TextLineBreakMode), typeof(LineBreakMode), typeof(ExtendedButton), LineBreakMode.NoWrap);

        public LineBreakMode TextLineBreakMode
        {
            get => (LineBreakMode)GetValue(TextLineBreakModeProperty);
            set => SetValue(TextLineBreakModeProperty, value);
        }
    }
}
