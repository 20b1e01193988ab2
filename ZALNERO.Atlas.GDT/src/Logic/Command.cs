using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Implements a generic command framework for commanding patterns in UI 
    /// models.
    /// </summary>
    public abstract class Command : ICommand
    {
        // dispatcher is required for binding against.
        private readonly Dispatcher dispatcher;

        #region ICommand members

        /// <summary>
        /// Protected constructor to establish the dispatcher.
        /// </summary>
        protected Command()
        {
            // The application's dispatcher is preferred, so OnCanExecuteChanged reaches the UI
            // thread even when the command is created on another thread. Without an Application,
            // the creating thread's dispatcher is used.
            if (Application.Current != null)
            {
                dispatcher = Application.Current.Dispatcher;
            }
            else
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }
        }

        /// <summary>
        /// Informs the caller if the command can be executed against the
        /// given parameter.
        /// </summary>
        /// <param name="parameter">the command parameter</param>
        /// <returns>
        /// Returns true if the command can be executed against the given
        /// parameter, otherwise returns false.
        /// </returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// Executes the command with the given command parameter.
        /// </summary>
        /// <param name="parameter">the command parameter</param>
        public abstract void Execute(object parameter);

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command
        /// should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to the static CommandManager.RequerySuggested event, which holds them
            // weakly. A subscriber must keep its own reference to the handler, or it may be
            // collected.
            add { CommandManager.RequerySuggested += value; }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        #endregion ICommand members

        /// <summary>
        /// Notifies CommandManager that the CanExecute state might have changed.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // Off the dispatcher thread, the method calls itself again synchronously on that
            // thread. InvalidateRequerySuggested is therefore only ever called on the dispatcher
            // thread.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(
                    new ThreadStart(OnCanExecuteChanged),
                    DispatcherPriority.Normal,
                    new object[0]);
            }
            else
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }
}
