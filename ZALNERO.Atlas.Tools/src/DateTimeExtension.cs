using System;
using System.Globalization;

namespace ZALNERO.Atlas.Tools
{
    /// <summary>
    /// Dates as the Atlas data keeps them: the ISO 8601 basic form yyyyMMddHHmmss.
    /// </summary>
    public static class DateTimeExtension
    {
        private static readonly string[] Formats = { "yyyyMMddHHmmss", "yyyyMMddHHmm", "yyyyMMdd" };

        /// <summary>The same date and time with the given parts replaced.</summary>
        public static DateTime Modify(this DateTime dateTime, int? year = null, int? month = null, int? day = null, int? hour = null, int? minute = null, int? second = null)
        {
            return new DateTime(year ?? dateTime.Year, month ?? dateTime.Month, day ?? dateTime.Day,
                hour ?? dateTime.Hour, minute ?? dateTime.Minute, second ?? dateTime.Second, dateTime.Kind);
        }

        public static string ToISO8601String(this DateTime dateTime)
        {
            return dateTime.ToString(Formats[0], CultureInfo.InvariantCulture);
        }

        /// <summary>Reads yyyyMMddHHmmss, yyyyMMddHHmm or yyyyMMdd; throws FormatException otherwise.</summary>
        public static DateTime ISO8601ToDateTime(string text)
        {
            return DateTime.ParseExact(text, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
    }
}
