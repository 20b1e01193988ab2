/*
 * Adapts a pair of delegates to the Command base: Execute passes its parameter to the action, and
 * CanExecute passes it to the predicate.
 */
using System;

namespace SELDAVEX.Common.UI.Commands
{
    public class DelegateCommand : Command
    {
        private readonly Predicate<object> canExecute;
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null) { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            // A null predicate, which the single-argument constructor supplies, makes the command
            // always executable.
            return canExecute == null || canExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
