using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SELDAVEX.Common.UI.Contracts;
using SELDAVEX.Common.UI.Resources;

namespace SELDAVEX.Common.UI
{
    /// <summary>
    /// Creates the dialogs of one parent. Instance gives the manager of a parent and may be
    /// replaced; the dialogs run on the application's thread.
    /// </summary>
    public class DialogManager : IDialogHost
    {
        public static Func<ContentControl, DialogManager> Instance = parent => new DialogManager(parent);

        public DialogManager(ContentControl parent)
        {
            Parent = parent;
        }

        public ContentControl Parent { get; }

        public IMessageDialog CreateMessageDialog(string message, string caption, DialogButtons dialogButtons, DialogIcon dialogIcon, MessageBoxResult defaultResult)
        {
            return new MessageDialog(this, message, caption, dialogButtons, dialogIcon, defaultResult, GetTaskScheduler());
        }

        public IMessageDialog CreateCustomContentDialog(object content, string caption, DialogButtons dialogButtons, DialogIcon dialogIcon, MessageBoxResult defaultResult)
        {
            var dialog = new MessageDialog(this, string.Empty, caption, dialogButtons, dialogIcon, defaultResult, GetTaskScheduler());
            dialog.Update(content);
            return dialog;
        }

        private static TaskScheduler GetTaskScheduler()
        {
            var dispatcher = Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
            return dispatcher.Invoke(() => TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
