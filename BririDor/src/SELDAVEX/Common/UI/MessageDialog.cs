/*
 * Builds message dialogs on top of DialogBase, with either a wrapping TextBlock or caller-supplied
 * content as the body. The static GetDialog/Show and GetCustomDialog/ShowCustom overloads funnel
 * into private helpers that settle the parent. They then ask the object
 * DialogManager.Instance.Invoke returns for that parent to create the dialog. Instance work that
 * touches content is wrapped in an Action and run through the Execute extension with the dialog's
 * task scheduler. The Show overloads read Result as soon as Show returns.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SELDAVEX.Common.UI.Contracts;
using SELDAVEX.Common.UI.Extensions;
using SELDAVEX.Common.UI.Resources;

namespace SELDAVEX.Common.UI
{
    public class MessageDialog : DialogBase, IMessageDialog
    {
        /// <summary>
        /// Default width cap, in device-independent units, for the message text; in the constructor
        /// a wider caption raises the cap.
        /// </summary>
        private const double MessageMaxWidth = 400d;

        /// <summary>
        /// The constructor and both Update methods hand their control work to taskScheduler rather
        /// than building controls directly on the calling thread.
        /// </summary>
        public MessageDialog(IDialogHost dialogHost, string message, string caption, DialogButtons dialogButtons, DialogIcon dialogIcon, MessageBoxResult defaultResult, TaskScheduler taskScheduler)
            : base(dialogHost, caption, dialogButtons, dialogIcon, defaultResult, taskScheduler)
        {
            new Action(() =>
            {
                var messageBlock = new TextBlock
                {
                    Text = message,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap
                };

                // The text block is passed only for its DPI scale. A null caption is measured as
                // empty, because FormattedText rejects null text.
                var captionWidth = MeasureCaptionSize(messageBlock, caption ?? string.Empty).Width;

                SetContent(messageBlock);

                // The cap is the larger of the caption width and 400, so the message wraps no
                // narrower than the bold caption. A caption measuring 520 gives MaxWidth 520, and
                // one measuring 120 gives 400.
                messageBlock.MaxWidth = captionWidth > MessageMaxWidth ? captionWidth : MessageMaxWidth;
            }).Execute(taskScheduler);
        }

        /// <summary>
        /// Replaces the content with a fresh text block capped at exactly 400. Unlike the
        /// constructor, it does not measure the caption, so a wide caption no longer widens the
        /// message.
        /// </summary>
        public void Update(string message)
        {
            new Action(() =>
            {
                var messageBlock = new TextBlock
                {
                    Text = message,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = MessageMaxWidth
                };

                SetContent(messageBlock);
            }).Execute(taskScheduler);
        }

        /// <summary>
        /// Swaps in arbitrary content, with no width cap applied.
        /// </summary>
        public void Update(object content)
        {
            new Action(() =>
            {
                SetContent(content);
            }).Execute(taskScheduler);
        }

        /// <summary>
        /// Overloads without a parent pass tryFindParent as true, so a missing parent falls back to
        /// the application's main window. Overloads that take a parent pass false and keep a null
        /// parent as null.
        /// </summary>
        public static IMessageDialog GetDialog(string message, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return GetDialog((ContentControl)null, message, caption, dialogButtons, dialogIcon, defaultResult, true);
        }

        /// <summary>
        /// Show is called and Result is read straight after it returns, so the value is whatever
        /// the dialog reports at that point.
        /// </summary>
        public static MessageBoxResult Show(string message, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var messageBox = GetDialog(message, caption, dialogButtons, dialogIcon, defaultResult);
            messageBox.Show();
            return messageBox.Result;
        }

        public static IMessageDialog GetDialog(ContentControl parent, string message, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return GetDialog(parent, message, caption, dialogButtons, dialogIcon, defaultResult, false);
        }

        public static MessageBoxResult Show(ContentControl parent, string message, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var messageBox = GetDialog(parent, message, caption, dialogButtons, dialogIcon, defaultResult);
            messageBox.Show();
            return messageBox.Result;
        }

        private static IMessageDialog GetDialog(ContentControl parent, string message, string caption,
            DialogButtons dialogButtons, DialogIcon dialogIcon,
            MessageBoxResult defaultResult, bool tryFindParent)
        {
            if (tryFindParent)
            {
                // Application.Current can be null outside a WPF application, in which case parent
                // stays null.
                parent = parent ?? Application.Current?.MainWindow;
            }

            return CreateMessageDialog(parent, message, caption, dialogButtons, dialogIcon, defaultResult);
        }

        private static IMessageDialog CreateMessageDialog(ContentControl parent, string message, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return DialogManager.Instance.Invoke(parent).CreateMessageDialog(
                message, caption, dialogButtons, dialogIcon, defaultResult);
        }


        public static IMessageDialog GetCustomDialog(object content, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return GetCustomDialog((ContentControl)null, content, caption, dialogButtons, dialogIcon, defaultResult, true);
        }

        public static MessageBoxResult ShowCustom(object content, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var customDialog = GetCustomDialog(content, caption, dialogButtons, dialogIcon, defaultResult);
            customDialog.Show();
            return customDialog.Result;
        }

        public static IMessageDialog GetCustomDialog(ContentControl parent, object content, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return GetCustomDialog(parent, content, caption, dialogButtons, dialogIcon, defaultResult, false);
        }

        public static MessageBoxResult ShowCustom(ContentControl parent, object content, string caption,
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            // Only this overload replaces a null caption with an empty string before creating the
            // dialog; the other entry points pass caption through unchanged.
            var customDialog = GetCustomDialog(parent, content, caption ?? string.Empty, dialogButtons, dialogIcon, defaultResult);
            customDialog.Show();

            return customDialog.Result;
        }

        private static IMessageDialog GetCustomDialog(ContentControl parent, object content, string caption,
            DialogButtons dialogButtons, DialogIcon dialogIcon,
            MessageBoxResult defaultResult, bool tryFindParent)
        {
            if (tryFindParent)
            {
                parent = parent ?? Application.Current?.MainWindow;
            }

            return CreateCustomDialog(parent, content, caption, dialogButtons, dialogIcon, defaultResult);
        }

        private static IMessageDialog CreateCustomDialog(ContentControl parent, object content, string caption = "",
            DialogButtons dialogButtons = DialogButtons.Ok, DialogIcon dialogIcon = DialogIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return DialogManager.Instance.Invoke(parent).CreateCustomContentDialog(
                content, caption, dialogButtons, dialogIcon, defaultResult);
        }


        /// <summary>
        /// Measures caption as a single line in the bold caption font and size. It uses the
        /// visual's PixelsPerDip so the width matches the display scaling; the brush does not
        /// affect the size.
        /// </summary>
        private static Size MeasureCaptionSize(Visual visual, string caption)
        {
            var text = new FormattedText(caption,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(FontFamilies.Bold, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                FontSizes.Caption,
                Brushes.Black,
                VisualTreeHelper.GetDpi(visual).PixelsPerDip);

            return new Size(text.Width, text.Height);
        }
    }
}
