/*
 * Formats DateTime values with the current culture's standard short date ("d") and short time
 * ("t") patterns; the extension method forwards to the short date formatter.
 */
using System;
using System.Globalization;

namespace MyLibrary.Helpers
{
    /// <summary>
    /// Dates and times in the device's short formats (its current culture).
    /// </summary>
    public static class DateTimeHelper
    {
        public static string ConvertToDeviceShortDateFormat(DateTime dateTime)
        {
            return dateTime.ToString("d", CultureInfo.CurrentCulture);
        }

        public static string ConvertToDeviceTimeFormat(DateTime dateTime)
        {
            return dateTime.ToString("t", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Extension form of ConvertToDeviceShortDateFormat, so callers can write
        /// date.ConvertToShortDate() and get the same text.
        /// </summary>
        public static string ConvertToShortDate(this DateTime dateTime)
        {
            return ConvertToDeviceShortDateFormat(dateTime);
        }
    }
}
