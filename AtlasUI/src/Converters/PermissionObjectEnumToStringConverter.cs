/*
 * Turns a PermissionObject enum value into its localized display text through a switch over its
 * members. Anything that is null, not a defined member, or a member without a case gives
 * Binding.DoNothing, so the target keeps its previous value. The culture argument is not read; the
 * text comes from the localization resources.
 */
namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    using AtlasUI.Localization;

    using global::ZALNERO.Atlas.Interface;

    /// <summary>
    /// The permission object enum to string converter.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class PermissionObjectEnumToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The converter.
        /// </summary>
        private static PermissionObjectEnumToStringConverter converter;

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
            // The first XAML use creates one instance, and every later use reuses it. The
            // converter keeps no state, so one instance can serve all bindings.
            return converter ?? (converter = new PermissionObjectEnumToStringConverter());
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
            // A null value, such as a binding whose source has not been set yet, leaves the
            // target's current text unchanged.
            if (value == null)
            {
                return Binding.DoNothing;
            }

            // Enum.IsDefined accepts only named members. A number with no member, such as a
            // combined or out-of-range value, stops here instead of falling into the switch.
            if (!Enum.IsDefined(typeof(PermissionObject), value))
            {
                return Binding.DoNothing;
            }

            // The sixteen cases each map one member to its own resource string,
            // PermissionObjectNone included, so "none" shows text instead of an empty cell.
            switch ((PermissionObject)value)
            {
                case PermissionObject.PermissionObjectNone:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectNone;
                case PermissionObject.PermissionObjectContext:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectContext;
                case PermissionObject.PermissionObjectCategory:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectCategory;
                case PermissionObject.PermissionObjectPatient:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectPatient;
                case PermissionObject.PermissionObjectApplication:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectApplication;
                case PermissionObject.PermissionObjectReport:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectReport;
                case PermissionObject.PermissionObjectCalendar:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectCalendar;
                case PermissionObject.PermissionObjectSchedule:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectSchedule;
                case PermissionObject.PermissionObjectSession:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectSession;
                case PermissionObject.PermissionObjectPermission:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectPermission;
                case PermissionObject.PermissionObjectLog:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectLog;
                case PermissionObject.PermissionObjectDatabase:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectDatabase;
                case PermissionObject.PermissionObjectSettings:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectSettings;
                case PermissionObject.PermissionObjectSecurity:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectSecurity;
                case PermissionObject.PermissionObjectDataExchange:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectDataExchange;
                case PermissionObject.PermissionObjectExaminer:
                    return Resources.PermissionObjectEnumToStringConverter_Info_PermissionObjectExaminer;
                // Reached only by a defined member with no case above, such as one added to the
                // enum later. That member shows nothing until a case is added for it.
                default:
                    return Binding.DoNothing;
            }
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
            // The conversion runs one way only, so this converter cannot be used in a binding that
            // writes back to its source.
            throw new NotSupportedException();
        }
    }
}
