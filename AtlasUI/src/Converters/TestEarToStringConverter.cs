namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    using ZALNERO.Atlas.Adapter.DataService;

    /// <summary>
    /// The test ear to string converter.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class TestEarToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The converter.
        /// </summary>
        private static TestEarToStringConverter converter;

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
            // Every XAML use receives the same shared instance.
            return converter ?? (converter = new TestEarToStringConverter());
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
            // The result is a Visibility. A null value, or one that is not a TestEar, collapses.
            var testEar = value as TestEar;
            if (testEar == null)
            {
                return Visibility.Collapsed;
            }

            var side = testEar.Side;

            // Side is compared as an exact, case-sensitive string. BOTH is visible whatever the
            // parameter. UNDEFINED and any unlisted value collapse.
            switch (side)
            {
                case "UNDEFINED":
                    return Visibility.Collapsed;

                case "LEFT":
                    // LEFT and RIGHT are visible only when the parameter names the same side. The
                    // parameter must be a string or null, or the cast throws.
                    if (side == (string)parameter)
                    {
                        return Visibility.Visible;
                    }

                    break;
                case "RIGHT":
                    if (side == (string)parameter)
                    {
                        return Visibility.Visible;
                    }

                    break;
                case "BOTH":
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }

            // Reached when LEFT or RIGHT does not match the parameter.
            return Visibility.Collapsed;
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
