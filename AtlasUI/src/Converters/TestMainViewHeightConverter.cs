namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// The test main view height converter.
    /// </summary>
    public class TestMainViewHeightConverter : IMultiValueConverter
    {
        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="values">
        /// The values.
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
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the available height, [2] the item collection and [3] a flag choosing
            // the border height. values[1] is not read. An unset value leaves the target
            // unchanged. Otherwise [0] must be a double and [3] a bool, or the casts throw.
            if (values[0] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            var mainViewHeight = (double)values[0];
            var count = 0;
            var collection = values[2] as IEnumerable;

            if (collection != null)
            {
                count = collection.Cast<object>().Count();
            }

            // With one item, only the border is subtracted. With more, 14 per item is also removed
            // before the height is shared out. For example, height 1000, flag true and 3 items
            // gives (1000 - 361 - 42) / 3 = 199. One item with flag false gives 1000 - 180 = 820.
            var borderHeight = (bool)values[3] ? 361 : 180;

            switch (count)
            {
                case 0:
                    // No item gets a share of the height.
                    return Binding.DoNothing;
                case 1:
                    mainViewHeight -= borderHeight;
                    break;
                default:
                    mainViewHeight -= borderHeight + 14 * count;
                    break;
            }

            return mainViewHeight / count;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetTypes">
        /// The target Types.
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
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
