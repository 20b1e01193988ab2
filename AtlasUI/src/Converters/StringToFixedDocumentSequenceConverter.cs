namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Markup;

    using SELDAVEX.Common.UI;

    using global::ZALNERO.Atlas.Adapter;

    using AtlasUI.Localization;

    /// <summary>
    /// The string to fixed document sequence converter.
    /// </summary>
    [ValueConversion(typeof(string), typeof(FixedDocumentSequence))]
    public class StringToFixedDocumentSequenceConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The converter.
        /// </summary>
        private static StringToFixedDocumentSequenceConverter converter;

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
            return converter ?? (converter = new StringToFixedDocumentSequenceConverter());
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
            var image = value as string;

            // The binding target receives a TaskCompletionNotifier wrapping the load, not the
            // sequence itself. A null or empty string gets the no-data placeholder document.
            return !string.IsNullOrEmpty(image) ? new TaskCompletionNotifier<FixedDocumentSequence>(this.GetDocument(image)) : new TaskCompletionNotifier<FixedDocumentSequence>(this.GetDefaultDocument());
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// The get document.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<FixedDocumentSequence> GetDocument(string image)
        {
            // Scheduled through the current synchronization context, so the work runs on the
            // calling UI thread rather than a pool thread. Without a context,
            // FromCurrentSynchronizationContext throws, so Convert must run on a thread that has
            // one.
            return await Task.Factory.StartNew(() =>
                {
                    FixedDocumentSequence sequence = null;
                    DocumentHandler handler = null;

                    if (!string.IsNullOrEmpty(image))
                    {
                        handler = new DocumentHandler(image);
                    }

                    // When no handler was made, or it produced no document, the result is null.
                    if (handler?.Document != null)
                    {
                        sequence = handler.Document;
                    }

                    return sequence;
                },
                System.Threading.CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The get default document.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private async Task<FixedDocumentSequence> GetDefaultDocument()
        {
            // The placeholder is the localized no-data text, upper-cased under the current culture
            // and centred on a single 360 by 150 page.
            return await Task.Factory.StartNew(() => DocumentHandler.ConvertToSequence(
                new List<Tuple<FrameworkElement, Size>>
                    {
                        new Tuple<FrameworkElement, Size>(new TextBlock { Text = Resources.StringToFixedDocumentSequenceConverter_Info_NoData.ToUpper(), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, new Size(360, 150))
                    },
                "package"),
                System.Threading.CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
