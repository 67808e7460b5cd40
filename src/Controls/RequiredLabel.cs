using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Caption of a required field. While EntryObject, the field's value, is still missing the
    /// caption ends with an asterisk: "First Name" shows as "First Name *" until a name is typed.
    /// Text is the caption and is set, not bound, as the marker is written into it.
    /// </summary>
    public class RequiredLabel : Label
    {
        private string _caption;
        private string _shownText;

        /// <summary>
        /// Missing means null, an empty or blank string, or a number below 1, since index 0 of
        /// the pickers is their "select" prompt and -1 means nothing is picked.
        /// </summary>
        public static readonly BindableProperty EntryObjectProperty = BindableProperty.Create(
            nameof(EntryObject), typeof(object), typeof(RequiredLabel), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RequiredLabel)bindable).ShowMarker());

        public object EntryObject
        {
            get => GetValue(EntryObjectProperty);
            set => SetValue(EntryObjectProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A Text other than the one the control wrote is a new caption.
            if (propertyName == nameof(Text) && Text != _shownText)
            {
                _caption = Text;
                ShowMarker();
            }
        }

        private bool IsMissing()
        {
            switch (EntryObject)
            {
                case null:
                    return true;
                case string text:
                    return string.IsNullOrWhiteSpace(text);
                case int number:
                    return number < 1;
                default:
                    return false;
            }
        }

        private void ShowMarker()
        {
            if (_caption is null)
                return;

            _shownText = IsMissing() ? _caption + " " + Strings.CardValidationAsterisk : _caption;
            Text = _shownText;
        }
    }
}
