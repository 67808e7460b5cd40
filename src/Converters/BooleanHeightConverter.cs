using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// Gives a grid row the height in the parameter (e.g. "45") while the bound flag is true and
    /// collapses it to 0 while it is false; with no parameter a shown row sizes to its content.
    /// </summary>
    public class BooleanHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool visible && visible))
                return new GridLength(0);

            if (parameter == null)
                return GridLength.Auto;

            return new GridLength(System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
