/*
 * Converter that turns a Test's Image XAML text into the first value of the resource dictionary
 * that text defines, sharing one instance across markup uses.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Globalization;
using ZALNERO.Atlas.Adapter.DataService;

namespace ZALNERO.Atlas.UI.Converters
{
    [ValueConversion(typeof(Test), typeof(Visual))]
    public class TestsToFillConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        private static TestsToFillConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new TestsToFillConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Test test = value as Test;

            if (test is null || test.Image is null)
            {
                return Binding.DoNothing;
            }

            // Image must parse to a ResourceDictionary root: other XAML makes this cast throw, and
            // invalid markup makes Parse throw.
            ResourceDictionary resourceDic = (ResourceDictionary)XamlReader.Parse(test.Image);
            var enumerator = resourceDic.GetEnumerator();
            // Only the entry the enumerator yields first is returned, and any other entries are
            // ignored.
            enumerator.MoveNext();

            return enumerator.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
