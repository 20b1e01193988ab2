/*
 * One-way WPF value converter, usable directly as a XAML markup extension, that formats the second
 * and third comma-separated fields of a label setting string. ProvideValue hands out a single
 * shared instance, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZALNERO.Atlas.GDT.Logic
{
    public sealed class LabelSettingToFormattedStringConverter : MarkupExtension, IValueConverter
    {
        private static LabelSettingToFormattedStringConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new LabelSettingToFormattedStringConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueString = value as string;
            if (valueString == null)
            {
                return Binding.DoNothing;
            }

            // Needs only three parts, unlike the sibling converters that check for five; "a,b,c"
            // yields "b, -c", while shorter input returns Binding.DoNothing.
            var valueSplit = valueString.Split(new char[] { ',' });
            if (valueSplit.Count() < 3)
            {
                return Binding.DoNothing;
            }
            return string.Format("{0}, -{1}",valueSplit[1],valueSplit[2]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
