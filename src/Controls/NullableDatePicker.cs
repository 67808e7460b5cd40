using System;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Date picker whose value may be empty. While NullableDate is null it shows PlaceHolder in
    /// PlaceHolderTextColor instead of a date; picking a date fills NullableDate, which binds
    /// two-way, and brings back the picker's own Format and TextColor.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        private string _format;
        private Color _textColor;
        private string _shownFormat;
        private Color _shownTextColor;

        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
            nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((NullableDatePicker)bindable).OnNullableDateChanged());

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(
            nameof(PlaceHolder), typeof(string), typeof(NullableDatePicker), string.Empty,
            propertyChanged: (bindable, oldValue, newValue) => ((NullableDatePicker)bindable).Show());

        public string PlaceHolder
        {
            get => (string)GetValue(PlaceHolderProperty);
            set => SetValue(PlaceHolderProperty, value);
        }

        public static readonly BindableProperty PlaceHolderTextColorProperty = BindableProperty.Create(
            nameof(PlaceHolderTextColor), typeof(Color), typeof(NullableDatePicker), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((NullableDatePicker)bindable).Show());

        public Color PlaceHolderTextColor
        {
            get => (Color)GetValue(PlaceHolderTextColorProperty);
            set => SetValue(PlaceHolderTextColorProperty, value);
        }

        public NullableDatePicker()
        {
            _format = Format;
            _textColor = TextColor;

            // Closing the picker on the date it already shows raises no Date change, so an empty
            // picker takes that date here.
            Unfocused += (sender, e) =>
            {
                if (NullableDate is null)
                {
                    NullableDate = Date;
                }
            };

            Show();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A Format or TextColor other than the one the control showed is the picker's own.
            if (propertyName == DateProperty.PropertyName)
            {
                NullableDate = Date;
            }
            else if (propertyName == FormatProperty.PropertyName && Format != _shownFormat)
            {
                _format = Format;
                Show();
            }
            else if (propertyName == TextColorProperty.PropertyName && TextColor != _shownTextColor)
            {
                _textColor = TextColor;
                Show();
            }
        }

        private void OnNullableDateChanged()
        {
            if (NullableDate.HasValue)
            {
                Date = NullableDate.Value;
            }

            Show();
        }

        /// <summary>
        /// The placeholder goes in as a quoted literal of the date format, so its letters are not
        /// read as date patterns.
        /// </summary>
        private void Show()
        {
            if (NullableDate.HasValue)
            {
                _shownFormat = _format;
                _shownTextColor = _textColor;
            }
            else
            {
                _shownFormat = "'" + PlaceHolder?.Replace("'", "") + "'";
                _shownTextColor = PlaceHolderTextColor;
            }

            Format = _shownFormat;
            TextColor = _shownTextColor;
        }
    }
}
