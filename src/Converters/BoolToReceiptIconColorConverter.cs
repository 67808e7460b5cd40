using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// Colours the grid and list icons of the receipt folder: the icon of the layout in use is
    /// blue, the other grey. Bound to IsGrid, the grid icon uses it as is and the list icon sets
    /// IsReverseBool.
    /// </summary>
    public class BoolToReceiptIconColorConverter : IValueConverter
    {
        /// <summary>
        /// When true, false means active.
        /// </summary>
        public bool IsReverseBool { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var active = value is bool b && b;
            if (IsReverseBool)
                active = !active;

            return active ? EvroRa.Resources.Colors.SynevanBlue : EvroRa.Resources.Colors.SynevanGrey;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
