/*
 * Converts between a stored gender integer and its localized text, both ways, for bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using AtlasUI.Localization;

namespace ZALNERO.Atlas.Tools.Converters
{
    /// <summary>
    /// Shows the stored gender (1 male, 0 female, anything else unknown) as its text, and reads
    /// the text back; a text that is neither gives null.
    /// </summary>
    public class IntegerToSexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 'as int?' turns anything that is not a boxed int, null included, into null, which
            // falls to unknown. For example, 2 or the string "1" shows the unknown text.
            switch (value as int?)
            {
                case 1:
                    return Resources.ObjectMetaDataUserControl_Info_GenderMale;
                case 0:
                    return Resources.ObjectMetaDataUserControl_Info_GenderFemale;
                default:
                    return Resources.ObjectMetaDataUserControl_Info_GenderUnknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Spaces and surrounding double quotes are removed, and the comparison ignores case,
            // so a quoted text in any case still matches.
            var text = (value as string)?.Trim().Trim('"');
            if (string.Equals(text, Resources.ObjectMetaDataUserControl_Info_GenderMale, StringComparison.CurrentCultureIgnoreCase))
            {
                return 1;
            }

            if (string.Equals(text, Resources.ObjectMetaDataUserControl_Info_GenderFemale, StringComparison.CurrentCultureIgnoreCase))
            {
                return 0;
            }

            // The unknown text, like any other text, gives null rather than a number.
            return null;
        }
    }
}
