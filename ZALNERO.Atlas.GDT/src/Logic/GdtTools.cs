/*
 * Shared GDT helpers: the data folder under the common application data folder, conversion between
 * day-first GDT dates and year-first date-time strings, zero padding for length fields, and
 * formatting of a DateTime as GDT date and time.
 */
using System;
using System.Globalization;
using System.IO;

namespace ZALNERO.Atlas.GDT.Logic
{
    public static class GdtTools
    {
        public static string GdtFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"OtoAccess\GDT\");

        public static string GdtDateToISO8601DateTime(string gdtBirthDate)
        {
            if (gdtBirthDate == null)
            {
                return null;
            }

            if (!ValidationRules.HasValidType(ValueType.Date, gdtBirthDate))
            {
                // A malformed date gives fourteen zeros rather than null, so callers can tell a
                // malformed field from a missing one, which returns null.
                return "00000000000000";
            }

            return
            gdtBirthDate.Substring(4, 4) +
            gdtBirthDate.Substring(2, 2) +
            gdtBirthDate.Substring(0, 2) + "000000";
        }

        public static string ISO8601DateTimeToGdtDate(string isoDate)
        {
            // Expects at least eight characters, year first; any time part is dropped, reversing
            // GdtDateToISO8601DateTime.
            return isoDate.Substring(6, 2) + isoDate.Substring(4, 2) + isoDate.Substring(0, 4);
        }

        public static string ToZeroPaddedString(this int value, int length)
        {
            // Pads but never truncates: 7 with length 3 gives "007", while 1234 stays "1234".
            return Convert.ToString(value, CultureInfo.InvariantCulture).PadLeft(length, '0');
        }

        public static string ToGdtDate(this DateTime dt)
        {
            return dt.ToString("ddMMyyyy");
        }

        public static string ToGdtTime(this DateTime dt)
        {
            return dt.ToString("HHmmss");
        }
    }
}
