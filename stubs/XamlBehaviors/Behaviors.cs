// Stand-in for Microsoft.Xaml.Behaviors (not served by the package registry): only the members the
// project calls: Behavior<T>, TriggerAction<T>, the Interaction.Behaviors / Interaction.Triggers
// attached collections with an EventTrigger that XAML uses to attach them, and InvokeCommandAction.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Something that is attached to one element of the tree.</summary>
    public abstract class AttachableObject : Freezable
    {
        protected DependencyObject AssociatedElement { get; private set; }

        /// <summary>
        /// Unlike the library, attaching an object that is already attached to another element, or
        /// to an element not of type T, does not throw here.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedElement = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedElement = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachableObject
    {
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject => (T)AssociatedElement;
    }

    public abstract class TriggerAction : AttachableObject
    {
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected T AssociatedObject => (T)AssociatedElement;
    }

    /// <summary>Attaches every item added to it to the owner element.</summary>
    /// <summary>Runs Command with CommandParameter, or with the event's arguments when PassEventArgsToCommand is set.</summary>
    public class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// A plain CLR property here, so it cannot take a binding, unlike the library, where
        /// PassEventArgsToCommand is a dependency property.
        /// </summary>
        public bool PassEventArgsToCommand { get; set; }

        protected override void Invoke(object parameter)
        {
            var commandParameter = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
            if (Command != null && Command.CanExecute(commandParameter))
            {
                Command.Execute(commandParameter);
            }
        }
    }

    public class AttachableCollection<T> : FreezableCollection<T> where T : AttachableObject
    {
        internal DependencyObject Owner;

        public AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                foreach (T item in e.OldItems ?? new T[0])
                {
                    item.Detach();
                }

                foreach (T item in e.NewItems ?? new T[0])
                {
                    // Each added item is attached at once, even while Owner is still null; the
                    // library attaches an added item only once the collection itself is attached.
                    item.Attach(Owner);
                }
            };
        }
    }

    public class BehaviorCollection : AttachableCollection<Behavior>
    {
    }

    public class TriggerCollection : AttachableCollection<EventTrigger>
    {
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    /// <summary>Runs its actions, with the event's arguments, each time the named event is raised.</summary>
    [System.Windows.Markup.ContentProperty("Actions")]
    public class EventTrigger : AttachableObject
    {
        // A dependency property, so that the actions take the trigger's binding context.
        public static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(
            "Actions", typeof(TriggerActionCollection), typeof(EventTrigger));

        public EventTrigger()
        {
            SetValue(ActionsProperty, new TriggerActionCollection());
        }

        public string EventName { get; set; }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected override void OnAttached()
        {
            Actions.Owner = AssociatedElement;
            foreach (var action in Actions)
            {
                action.Attach(AssociatedElement);
            }

            EventInfo eventInfo = AssociatedElement.GetType().GetEvent(EventName ?? "Loaded");
            Action<object, EventArgs> handler = OnEvent;
            // Unlike the library, nothing here undoes this on Detach: the handler stays subscribed
            // and the actions stay attached.
            eventInfo?.AddEventHandler(AssociatedElement, Delegate.CreateDelegate(eventInfo.EventHandlerType, handler.Target, handler.Method));
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            foreach (var action in Actions)
            {
                action.CallInvoke(eventArgs);
            }
        }
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => GetCollection<BehaviorCollection, Behavior>(obj, BehaviorsProperty);

        public static TriggerCollection GetTriggers(DependencyObject obj) => GetCollection<TriggerCollection, EventTrigger>(obj, TriggersProperty);

        /// <summary>Gives the element's collection, made on first use, so that XAML adds its items to it.</summary>
        private static TCollection GetCollection<TCollection, TItem>(DependencyObject obj, DependencyProperty property)
            where TCollection : AttachableCollection<TItem>, new()
            where TItem : AttachableObject
        {
            if (obj.GetValue(property) is TCollection collection)
            {
                return collection;
            }

            collection = new TCollection { Owner = obj };
            obj.SetValue(property, collection);
            return collection;
        }
    }
}
