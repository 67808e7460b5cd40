using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// Turns true into false and false into true, both ways, so a two-way binding writes the
    /// opposite back to the source.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
