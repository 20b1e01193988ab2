/*
 * WPF value converter, usable directly as a markup extension, that maps a TestStatus object's
 * Status code to a localized display string; all XAML uses share one lazily created instance, and
 * converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using Resources = AtlasUI.Localization.Resources;
using ZALNERO.Atlas.Adapter.DataService;

namespace ZALNERO.Atlas.UI.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class TestStatusToStringConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Shared instance returned by ProvideValue, created on first use without locking.
        /// </summary>
        private static TestStatusToStringConverter converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return converter ?? (converter = new TestStatusToStringConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-TestStatus value fails the cast and yields Binding.DoNothing, leaving
            // the binding target unchanged.
            TestStatus status = value as TestStatus;

            if (status is null)
            {
                return Binding.DoNothing;
            }

            // Matching is exact and case-sensitive, so "pass" falls to the default branch and also
            // returns Binding.DoNothing rather than a string.
            switch (status.Status)
            {
                case "UNDEFINED":

                    return Resources.TestStatusToStringConverter_Info_TestStatusUndefined;

                case "PASS":

                    return Resources.TestStatusToStringConverter_Info_TestStatusPass;

                case "REFER":

                    return Resources.TestStatusToStringConverter_Info_TestStatusRefer;

                case "COULD_NOT_TEST":

                    return Resources.TestStatusToStringConverter_Info_TestStatusCouldNotTest;

                case "INVALID":

                    return Resources.TestStatusToStringConverter_Info_TestStatusInvalid;

                case "NOT_REQUIRED":

                    return Resources.TestStatusToStringConverter_Info_TestStatusNotRequired;

                case "ABORT":

                    return Resources.TestStatusToStringConverter_Info_TestStatusAbort;

                default:

                    return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }

        #endregion

    }
}
