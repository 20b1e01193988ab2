using System;
using System.Globalization;
using System.Windows.Data;

namespace ZALNERO.Atlas.Tools.Converters
{
    /// <summary>
    /// Shows a stored country (the locale id of a culture of that country) as the country's name;
    /// an unknown id or no value gives an empty text.
    /// </summary>
    public class LcidToRegionInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int lcid))
            {
                return string.Empty;
            }

            try
            {
                return new RegionInfo(lcid).DisplayName;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
