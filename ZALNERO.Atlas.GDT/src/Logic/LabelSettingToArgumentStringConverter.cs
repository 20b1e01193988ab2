/*
 * One-way WPF value converter, usable directly as a XAML markup extension, that shows the fifth
 * comma-separated field of a label setting string. ProvideValue hands out a single shared
 * instance, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZALNERO.Atlas.GDT.Logic
{
    public sealed class LabelSettingToArgumentStringConverter : MarkupExtension, IValueConverter
    {
        private static LabelSettingToArgumentStringConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new LabelSettingToArgumentStringConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueString = value as string;
            if (valueString == null)
            {
                return Binding.DoNothing;
            }

            // For example "a,b,c,d,e" yields "e"; fewer than five parts, or a value that is not a
            // string, returns Binding.DoNothing and leaves the target unchanged.
            var valueSplit = valueString.Split(new char[] { ',' });
            if (valueSplit.Count() < 5)
            {
                return Binding.DoNothing;
            }
            return valueSplit[4];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
