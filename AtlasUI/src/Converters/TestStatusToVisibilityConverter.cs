/*
 * Converter, also a markup extension with one shared instance, that hides an element unless the
 * bound value is a TestStatus whose Id is not 1.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using ZALNERO.Atlas.Adapter.DataService;

namespace ZALNERO.Atlas.UI.Converters
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class TestStatusToVisibilityConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Lazily created shared instance.
        /// </summary>
        private static TestStatusToVisibilityConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new TestStatusToVisibilityConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TestStatus status = value as TestStatus;

            // A null value, a non-TestStatus value or an Id of 1 gives Collapsed; for example, Id
            // 2 gives Visible.
            return status is null || status.Id == 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
