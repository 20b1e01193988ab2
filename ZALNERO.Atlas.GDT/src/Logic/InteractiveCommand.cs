using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    ///     Invokes a command when the action is fired.
    /// </summary>
    public class InteractiveCommand : TriggerAction<DependencyObject>
    {
        private string commandName;

        /// <summary>
        ///     Specifies the name of the command to execute, if the command is defined
        ///     as a property of the associated object.
        /// </summary>
        public string CommandName
        {
            get
            {
                // Freezable access check, required before reading a plain field on this object.
                ReadPreamble();
                return commandName;
            }
            set
            {
                // Skipping unchanged values avoids a needless change notification.
                if (CommandName == value)
                {
                    return;
                }

                // WritePreamble throws if the action is frozen. WritePostscript raises the change
                // notification.
                WritePreamble();
                commandName = value;
                WritePostscript();
            }
        }

        /// <summary>
        /// A bound Command takes precedence over CommandName.
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(InteractiveCommand), new UIPropertyMetadata(null));

        /// <summary>
        ///     Invokes the targeted command
        /// </summary>
        /// <param name="parameter">
        ///     The parameter to pass to the command.
        /// </param>
        protected override void Invoke(object parameter)
        {
            if (AssociatedObject != null)
            {
                var command = ResolveCommand();
                // CanExecute is checked first, so a disabled command is silently skipped.
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
        }

        /// <summary>
        ///     Gets the command specified by the Command or
        ///     CommandName properties.
        /// </summary>
        private ICommand ResolveCommand()
        {
            ICommand command = null;
            if (Command != null)
            {
                return Command;
            }

            if (AssociatedObject != null)
            {
                // Only public instance properties of ICommand type are searched, and the name must
                // match case-sensitively. If several match, the last one wins. Null is returned
                // when none match.
                foreach (
                    var info in
                    AssociatedObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (typeof(ICommand).IsAssignableFrom(info.PropertyType) && string.Equals(info.Name, CommandName))
                    {
                        command = (ICommand)info.GetValue(AssociatedObject, null);
                    }
                }
            }

            return command;
        }
    }
}
