/*
 * One-way WPF value converter, usable directly as a XAML markup extension, that shows the third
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
    public sealed class LabelSettingToModuleNameConverter : MarkupExtension, IValueConverter
    {
        private static LabelSettingToModuleNameConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new LabelSettingToModuleNameConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueString = value as string;
            if (valueString == null)
            {
                return Binding.DoNothing;
            }

            // At least five parts are required even though only index 2 is read; "a,b,c,d,e"
            // yields "c", while shorter input returns Binding.DoNothing.
            var valueSplit = valueString.Split(new char[] { ',' });
            if (valueSplit.Count() < 5)
            {
                return Binding.DoNothing;
            }
            return valueSplit[2];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
