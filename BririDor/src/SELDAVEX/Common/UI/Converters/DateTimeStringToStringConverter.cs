using System;
using System.Globalization;
using System.Windows.Data;

namespace SELDAVEX.Common.UI.Converters
{
    /// <summary>
    /// Shows a date kept as text in the form yyyyMMddHHmmss in the culture's form: the short date
    /// with the parameter "ShortDate", else date and time. Other text is shown as it is.
    /// </summary>
    public class DateTimeStringToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (!DateTime.TryParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
            {
                return text;
            }

            return dateTime.ToString((parameter as string) == "ShortDate" ? "d" : "g", culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTime.TryParse(value as string, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out var dateTime)
                ? dateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)
                : value;
        }
    }
}
