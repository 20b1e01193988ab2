namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    using ZALNERO.Atlas.Adapter;
    using ZALNERO.Atlas.Tools;

    /// <summary>
    /// Looks up the maximum length of a property given the current 'this'
    /// </summary>
    public class EntityMaxLengthConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// The converter, used to avoid performance hits
        /// </summary>
        private static EntityMaxLengthConverter converter;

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
            // Expects values[0] as the adapter, values[1] as the entity and the property name as
            // parameter. With fewer values or no parameter, it breaks into an attached debugger
            // and yields 0.
            if (values == null || values.Length < 2 || parameter == null)
            {
                HelperMethods.BreakIfDebuggerIsAttached("Invalid number of arguments to EntityMaxLengthConverter");
                return 0;
            }

            // A missing adapter, a null entity or a parameter that is not a string quietly yields
            // 0, so the bound field gets no usable limit.
            var adapter = values[0] as IAtlasAdapter;

            if (adapter == null)
            {
                return 0;
            }

            var entity = values[1];

            if (entity == null)
            {
                return 0;
            }

            var property = parameter as string;

            if (property == null)
            {
                return 0;
            }

            // The lookup uses the entity's short runtime type name, without its namespace, so
            // same-named types in different namespaces share one set of limits.
            var entityType = entity.GetType().Name;
            var maxLength = adapter.GetMaxLength(entityType, property);

            // An unknown entity or property breaks into an attached debugger and yields 0.
            if (maxLength == null)
            {
                HelperMethods.BreakIfDebuggerIsAttached("Unexpected result for max length");
                return 0;
            }

            return maxLength;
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

        /// <summary>
        /// Return the static adapter to allow binding
        /// </summary>
        /// <param name="serviceProvider">
        /// The service Provider.
        /// </param>
        /// <returns>
        /// An <see cref="object"/>.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use receives the same instance. The class holds no instance fields, so
            // sharing it carries no per-binding state.
            return converter ?? (converter = new EntityMaxLengthConverter());
        }
    }
}
