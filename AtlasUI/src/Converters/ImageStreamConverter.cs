namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using ZALNERO.Atlas.Adapter.DataService;
    using global::ZALNERO.Atlas.UI.Properties;
    using File = global::ZALNERO.Atlas.Adapter.DataService.File;
    using Resources = global::ZALNERO.Atlas.UI.Properties.Images;

    /// <summary>
    /// The image stream to image source converter.
    /// </summary>
    [ValueConversion(typeof(Stream), typeof(BitmapImage))]
    public class ImageStreamConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The converter.
        /// </summary>
        private static ImageStreamConverter converter;
        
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
            return converter ?? (converter = new ImageStreamConverter());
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
        /// <exception cref="InvalidOperationException">
        /// </exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-File value shows the bundled default avatar instead of an empty image.
            var image = value as File;

            if (image == null)
            {
                var drawingAvatarImage = Resources.avatar_image_light_on_gray_96x96;

                var specialHeaderAvatarImage = new BitmapImage();
                specialHeaderAvatarImage.BeginInit();

                var memoryStream = new MemoryStream();
                // Saved as BMP and rewound to the start, since BitmapImage reads from the stream's
                // current position.
                drawingAvatarImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                memoryStream.Seek(0, SeekOrigin.Begin);
                specialHeaderAvatarImage.StreamSource = memoryStream;
                memoryStream.Flush();

                specialHeaderAvatarImage.EndInit();

                return specialHeaderAvatarImage;
            }

            var byteImageArray = image.Image;

            // A File without image bytes throws rather than falling back to the avatar.
            if (byteImageArray == null)
            {
                throw new InvalidOperationException(
                    "ImageStreamConverter: Unsupported type, expected byte array");
            }

            var returnImage = new BitmapImage();
            returnImage.BeginInit();
            returnImage.StreamSource = new MemoryStream(byteImageArray);
            // OnLoad decodes the whole stream during EndInit, so the image no longer depends on
            // the stream. Freezing then makes it immutable and usable from other threads.
            returnImage.CacheOption = BitmapCacheOption.OnLoad;
            returnImage.EndInit();
            returnImage.Freeze();
            return returnImage;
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
            if (value == null)
            {
                return null;
            }

            // Expects a BitmapImage whose StreamSource is set. The array is sized to the stream's
            // full length.
            var stream = ((BitmapImage)value).StreamSource;
            // Decoding left the stream at its end.
            stream.Seek(0, SeekOrigin.Begin);

            var length = stream.Length;

            var imageByteArray = new byte[length];

            ((BitmapImage)value).StreamSource.Read(imageByteArray, 0, (int)length);

            return imageByteArray;
        }
    }
}
