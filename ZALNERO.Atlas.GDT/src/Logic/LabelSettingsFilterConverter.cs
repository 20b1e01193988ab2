/*
 * One-way multi-value converter, usable directly as a XAML markup extension, that keeps only the
 * labels whose ApplicationGuid equals a GUID given as text. The first bound value must be a
 * GdtLabel sequence and the second a parsable GUID string; otherwise the target is left unchanged.
 * ProvideValue hands out a single shared instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZALNERO.Atlas.GDT.Model;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZALNERO.Atlas.GDT.Logic
{
    public sealed class LabelSettingsFilterConverter : MarkupExtension, IMultiValueConverter
    {
        private static LabelSettingsFilterConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new LabelSettingsFilterConverter());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() < 2)
            {
                return Binding.DoNothing;
            }

            var gdtLabels = values[0] as IEnumerable<GdtLabel>;
            var appGuid = values[1] as string;
            if (gdtLabels == null || appGuid == null)
            {
                return Binding.DoNothing;
            }

            Guid filterGuid;
            // Guid.TryParse accepts the usual text forms, with or without hyphens and braces;
            // unparsable text returns Binding.DoNothing.
            if (!Guid.TryParse(appGuid, out filterGuid))
            {
                return Binding.DoNothing;
            }

            // ToList turns the result into a fixed list, so the target does not get a lazy query
            // that runs again on every enumeration.
            return gdtLabels.Where( x => x.ApplicationGuid.Equals(filterGuid)).ToList();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
