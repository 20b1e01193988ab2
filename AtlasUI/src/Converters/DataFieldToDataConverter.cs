namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Windows.Data;

    using global::ZALNERO.Atlas.Tools.Converters;
    using global::ZALNERO.Atlas.UI.Properties;
    using global::System.Reflection;

    using ValueDict = System.Collections.Generic.Dictionary<string, object>;

    /// <summary>
    /// Use to convert a nested string into property values at runtime.
    /// Useful for nested properties
    /// </summary>
    internal class DataFieldToDataConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the path to data.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        /// <param name="targetType">
        /// The target Type.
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
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is the row item, [1] a dotted property path, [2] whether to show anything,
            // and [3] whether birth dates keep their time. A missing or non-bool [3] counts as
            // false, so the time is hidden.
            var listViewShowBirthhour = values[3] as bool?;
            bool show = listViewShowBirthhour.GetValueOrDefault();

            // A null or false show flag leaves the target unchanged.
            var showValue = values[2] as bool?;
            if (showValue == null || showValue == false)
            {
                return Binding.DoNothing;
            }

            var dataPath = values[1] as string;

            if (dataPath == null)
            {
                return Binding.DoNothing;
            }

            // For example, "Patient.BirthDate" reads Patient from the row, then BirthDate from
            // that. A null along the way, or a name with no matching public property (matched
            // case-sensitively), leaves the target unchanged.
            var nestedPaths = dataPath.Split('.');

            var value = values[0];

            foreach (var path in nestedPaths)
            {
                if (value == null)
                {
                    return Binding.DoNothing;
                }

                var property = value.GetType().GetProperty(path);

                if (property == default(PropertyInfo))
                {
                    return Binding.DoNothing;
                }

                value = property.GetValue(value, null);
            }

            var convertedValue = value;

            // Formatting is chosen by the last path segment only.
            var name = nestedPaths[nestedPaths.Length - 1];

            if (name == "CreateDate" || name == "UpdateDate" || name == "BirthDate")
            {
                convertedValue = new SELDAVEX.Common.UI.Converters.DateTimeStringToStringConverter().Convert(value, null, null, System.Globalization.CultureInfo.CurrentCulture);
            }

            if (name == "ExpectedBirthDate")
            {
                convertedValue = new SELDAVEX.Common.UI.Converters.DateTimeStringToStringConverter().Convert(value, null, "ShortDate", System.Globalization.CultureInfo.CurrentCulture);
            }

            // Runs after the general date formatting and overrides it, so the order matters.
            // BirthDate shows only the date when [3] is false.
            if (name == "BirthDate" && show == false)
            {
                convertedValue = new SELDAVEX.Common.UI.Converters.DateTimeStringToStringConverter().Convert(value, null, "ShortDate", System.Globalization.CultureInfo.CurrentCulture);
            }

            if (name == "Gender")
            {
                var converter = new IntegerToSexConverter();
                convertedValue = converter.Convert(value, targetType, parameter, culture);
            }

            if (name == "Files")
            {
                var converter = new ImageStreamConverter();
                convertedValue = converter.Convert(value, targetType, parameter, culture);
            }

            if (name == "CountryId")
            {
                var converter = new LcidToRegionInfoConverter();
                // Country ids are shown by region display name, whatever parameter the binding
                // passed.
                convertedValue = converter.Convert(value, targetType, "DisplayName", culture);
            }

            return convertedValue;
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
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
