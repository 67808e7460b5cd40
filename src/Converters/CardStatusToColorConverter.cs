using System;
using System.Globalization;
using EvroRa.Enums;
using Xamarin.Forms;

namespace EvroRa.Converters
{
    /// <summary>
    /// Colours a card's status badge: green for an activated card, red for every other state.
    /// </summary>
    public class CardStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value as PaymentCardStatus;
            if (PaymentCardStatus.Activated.Equals(status) || PaymentCardStatus.CardActivated.Equals(status))
                return EvroRa.Resources.Colors.SynevanGreen;

            return EvroRa.Resources.Colors.SynevanRedError;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
