/*
 * Provides an abstract ICommand base whose CanExecuteChanged subscriptions go to
 * CommandManager.RequerySuggested. It captures a dispatcher at construction, so a later
 * OnCanExecuteChanged call from any thread raises the requery on that dispatcher's thread.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SELDAVEX.Common.UI.Commands
{
    public abstract class Command : ICommand
    {
        private readonly Dispatcher dispatcher;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        protected Command()
        {
            if (Application.Current != null)
            {
                this.dispatcher = Application.Current.Dispatcher;
                return;
            }

            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected virtual void OnCanExecuteChanged()
        {
            if (!this.dispatcher.CheckAccess())
            {
                // Invoke blocks the calling thread until the re-entered call has run on the
                // dispatcher thread, where CheckAccess passes.
                this.dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Threading.ThreadStart(this.OnCanExecuteChanged));
                return;
            }

            // This asks WPF to requery every command bound through CommandManager, not just this
            // one.
            CommandManager.InvalidateRequerySuggested();
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
    }
}
