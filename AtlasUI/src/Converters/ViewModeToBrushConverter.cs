/*
 * Converter, shared as a single markup-extension instance, that picks a brush from a ViewMode
 * value; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Media;

namespace ZALNERO.Atlas.UI.Converters
{
    class ViewModeToBrushConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        private static ViewModeToBrushConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new ViewModeToBrushConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // GridView returns the converter parameter, so the XAML supplies the grid-mode brush;
            // ExtendedView has the same value as GridView and takes this branch too.
            if (ViewMode.GridView.Equals(value))
            {
                return parameter;
            }

            if (ViewMode.CombinedView.Equals(value))
            {
                return Brushes.Transparent;
            }

            // Any other value leaves the target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
