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

        /// <summary>
        /// False for the empty values a date picker leaves when nothing was picked
        /// (DateTime.MinValue and DateTime.MaxValue).
        /// </summary>
        public static bool IsAValidDate(this DateTime date)
        {
            return date > DateTime.MinValue && date < DateTime.MaxValue;
        }

        /// <summary>
        /// A Unix time stamp in seconds as the date it falls on (UTC), in Keys.DateFormat.
        /// </summary>
        public static string UnixTimeStampToDateTimeString(this long unixTimeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).UtcDateTime.ToStringDate();
        }
    }
}
