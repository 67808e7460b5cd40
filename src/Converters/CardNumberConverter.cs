using System;
using System.Globalization;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// Shows a card's last four digits behind the hidden part of the number
    /// ("**** **** **** 1234").
    /// </summary>
    public class CardNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lastFour = value as string;
            if (string.IsNullOrEmpty(lastFour))
                return Strings.NA;

            return Strings.HidePaymentCardNumber + lastFour;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
