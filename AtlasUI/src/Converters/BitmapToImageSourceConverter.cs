namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using global::ZALNERO.Atlas.UI.Properties;
    using DrawingImage = System.Drawing.Bitmap;

    /// <summary>
    /// The bitmap to image source converter.
    /// </summary>
    public class BitmapToImageSourceConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The converter.
        /// </summary>
        private static BitmapToImageSourceConverter converter;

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
            return converter ?? (converter = new BitmapToImageSourceConverter());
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
            // Only a System.Drawing.Bitmap is accepted. Anything else, including null, leaves the
            // target unchanged.
            var drawingImage = value as DrawingImage;
            if (drawingImage == null)
            {
                return Binding.DoNothing;
            }

            var specialHeaderImage = new BitmapImage();
            specialHeaderImage.BeginInit();

            var memoryStream = new MemoryStream();
            // The bitmap is re-encoded as BMP into memory. Save leaves the position at the end, so
            // the stream is rewound before BitmapImage reads it.
            drawingImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
            memoryStream.Seek(0, SeekOrigin.Begin);
            // StreamSource must be assigned between BeginInit and EndInit, where the image is
            // decoded.
            specialHeaderImage.StreamSource = memoryStream;
            memoryStream.Flush();

            specialHeaderImage.EndInit();

            return specialHeaderImage;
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
