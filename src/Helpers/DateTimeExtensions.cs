using System;
using System.Globalization;

namespace EvroRa.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date as the app shows it, in Keys.DateFormat.
        /// </summary>
        public static string ToStringDate(this DateTime date)
        {
            return date.ToString(Keys.DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
