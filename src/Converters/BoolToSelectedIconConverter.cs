using System;
using System.Globalization;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// Picks the SVG icon of a receipt's selection mark: selected or unselected.
    /// </summary>
    public class BoolToSelectedIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected ? SVGPath.SelectedIcon : SVGPath.UnselectedIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
