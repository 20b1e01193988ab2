namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// The resource dictionary to drawing brush converter.
    /// </summary>
    public class ResourceDictionaryToDrawingBrushConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The converter.
        /// </summary>
        private static ResourceDictionaryToDrawingBrushConverter converter;

        /// <summary>
        /// The provide value.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new ResourceDictionaryToDrawingBrushConverter());
        }

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// The target type.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is XAML markup whose root is a ResourceDictionary. The first DrawingBrush
            // enumerated from its values is returned, or null when it holds none.
            var xamlCode = value as string;

            if (xamlCode == null)
            {
                return Binding.DoNothing;
            }

            DrawingBrush drawingBrush = null;

            // Only malformed XAML is caught, and it leaves the target unchanged. Other exceptions
            // propagate, such as the cast failing when the root is not a ResourceDictionary.
            try
            {
                var resourceDictionary = (ResourceDictionary)XamlReader.Parse(xamlCode);
                drawingBrush = resourceDictionary.Values.OfType<DrawingBrush>().FirstOrDefault();
            }
            catch (XamlParseException)
            {
                return Binding.DoNothing;
            }

            return drawingBrush;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// The target type.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
