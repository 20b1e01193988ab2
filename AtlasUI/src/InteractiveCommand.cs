/*
 * Runs a command when its trigger fires. A bound Command is used first. Without one, the action
 * looks by reflection for a public ICommand property named CommandName on the attached element.
 * The command runs only when CanExecute returns true for the trigger's parameter.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ZALNERO.Atlas.UI
{
    public class InteractiveCommand : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InteractiveCommand), new UIPropertyMetadata(null));

        private string commandName;

        public string CommandName
        {
            get
            {
                // ReadPreamble and WritePreamble are the Freezable access checks, and
                // WritePostscript raises the change notification after the field is written.
                this.ReadPreamble();
                return commandName;
            }
            set
            {
                if (CommandName != value)
                {
                    this.WritePreamble();
                    commandName = value;
                    this.WritePostscript();
                }
            }
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            // Before the action is attached, AssociatedObject is null and nothing runs.
            if (AssociatedObject != null)
            {
                var command = ResolveCommand();
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
        }

        private ICommand ResolveCommand()
        {
            ICommand command = null;
            if (Command != null)
            {
                return Command;
            }

            if (AssociatedObject != null)
            {
                var properties = AssociatedObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var property in properties)
                {
                    // The name match is ordinal, so case must agree. The loop keeps going after a
                    // hit, so the result is the value of the last matching property, or null when
                    // none matches.
                    if (typeof(ICommand).IsAssignableFrom(property.PropertyType) && string.Equals(property.Name, CommandName, StringComparison.Ordinal))
                    {
                        command = (ICommand)property.GetValue(AssociatedObject, null);
                    }
                }

            }
            return command;
        }
    }
}
