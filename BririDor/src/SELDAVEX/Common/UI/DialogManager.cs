using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SELDAVEX.Common.UI.Contracts;
using SELDAVEX.Common.UI.Resources;

namespace SELDAVEX.Common.UI
{
    /// <summary>
    /// Creates the dialogs of one parent. Instance gives the manager of a parent and may be
    /// replaced; the dialogs run on the application's dispatcher: at once when touched on its
    /// thread, otherwise queued there while the caller waits.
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
            return new DispatcherTaskScheduler(Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Runs a task at once when asked on the dispatcher's thread, otherwise queues it there.
        /// </summary>
        private sealed class DispatcherTaskScheduler : TaskScheduler
        {
            private readonly Dispatcher dispatcher;

            public DispatcherTaskScheduler(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            protected override void QueueTask(Task task)
            {
                dispatcher.BeginInvoke(new Action(() => TryExecuteTask(task)));
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return dispatcher.CheckAccess() && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return Enumerable.Empty<Task>();
            }
        }
    }
}
