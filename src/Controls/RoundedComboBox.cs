using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Picker drawn with a rounded border. IsDialogVisible is true while its list of choices is
    /// open, which is while the picker has focus.
    /// </summary>
    public class RoundedComboBox : Picker
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor), typeof(Color), typeof(RoundedComboBox), Color.Default);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        private static readonly BindablePropertyKey IsDialogVisiblePropertyKey = BindableProperty.CreateReadOnly(
            nameof(IsDialogVisible), typeof(bool), typeof(RoundedComboBox), false);

        /// <summary>
        /// Its change to false tells the page that a choice has just been made.
        /// </summary>
        public static readonly BindableProperty IsDialogVisibleProperty = IsDialogVisiblePropertyKey.BindableProperty;

        public bool IsDialogVisible
        {
            get => (bool)GetValue(IsDialogVisibleProperty);
            private set => SetValue(IsDialogVisiblePropertyKey, value);
        }

        public RoundedComboBox()
        {
            Focused += (sender, e) => IsDialogVisible = true;
            Unfocused += (sender, e) => IsDialogVisible = false;
        }
    }
}
