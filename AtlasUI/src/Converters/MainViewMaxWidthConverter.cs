namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    ///     The main view max width converter.
    /// </summary>
    public class MainViewMaxWidthConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        ///     The converter.
        /// </summary>
        private static MainViewMaxWidthConverter converter;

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
            return converter ?? (converter = new MainViewMaxWidthConverter());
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
            // Check if argument is double
            if (!(value is double))
            {
                return Binding.DoNothing;
            }

            double result;

            // Check if a numeric parameter was passed
            if (!double.TryParse(parameter as string, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return Binding.DoNothing;
            }

            // The result is half of what remains after 600, floored at 100, then capped at the
            // parameter. For example, with parameter 300: value 1000 gives 200, value 700 gives
            // 100, value 1400 gives 300. Because the cap is applied last, a parameter below 100
            // wins over the floor.
            double minSize = 100;
            double minOffset = 600;

            return Math.Min(Math.Max(minSize, ((double)value - minOffset) / 2), result);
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
