using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Class to join Collection of list box selected values in to comma separated string.
    /// </summary>
    public class CommaSeparatedValuesConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// A single instance is shared by every XAML usage. It is created lazily without locking.
        /// </summary>
        private static CommaSeparatedValuesConverter converter;

        /// <summary>
        /// Return the instance of this class if it exists, else create a new
        /// instance of this class.
        /// </summary>
        /// <param name="serviceProvider">Object that can provide services for an xaml markup extension</param>
        /// <returns>Instance of this converter.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every markup usage receives this same object, so the converter must hold no
            // per-binding state.
            return converter ?? (converter = new CommaSeparatedValuesConverter());
        }

        #region IMultiValueConverter Members

        /// <summary>
        /// Converts the Collection of list box selected values in to comma separated string.
        /// And return the resultant concatenate string.
        /// </summary>
        /// <param name="values">Collection of items</param>
        /// <param name="targetType">not used</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>Concatenate string</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each value's ToString result is joined with no escaping, for example {"A","B","C"}
            // gives "A,B,C". An item that itself contains a comma cannot be told apart afterwards.
            try
            {
                return string.Join(",", values);
            }
            catch (Exception)
            {
                // Binding.DoNothing leaves the target value unchanged, for example when values is
                // null.
                return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
