/*
 * Describes one property of an object type for editing. It keeps the property name and its owning
 * type, derives a display label from them, and holds flags for editability, visibility,
 * requirement and locking. Each flag change is announced through PropertyChanged for bindings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI
{
    public class PropertyValueBase : DependencyObject, INotifyPropertyChanged
    {
        private bool isEditable;
        private bool isReadOnly;
        private bool isHidden;
        private bool isRequired;
        private bool isLocked;

        public PropertyValueBase(Type baseObjectType, string name)
        {
            Name = name;
            BaseObjectType = baseObjectType;
        }

        public string Name { get; protected set; }
        public Type BaseObjectType { get; protected set; }
        /// <summary>
        /// The label is recomputed by UITools on every read, so it follows the current value of
        /// IsRequired.
        /// </summary>
        public string LabelString => UITools.PropertyNameToLabelString(Name, BaseObjectType, false, IsRequired);

        /// <summary>
        /// IsEditable and IsReadOnly share one state: setting either one writes the inverse into
        /// the other field. PropertyChanged is raised only for the property that was set. Both read
        /// false until one of them is assigned.
        /// </summary>
        public bool IsEditable
        {
            get => isEditable;
            set
            {
                isEditable = value;
                isReadOnly = !value;
                OnPropertyChanged("IsEditable");
            }
        }


        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                isReadOnly = value;
                isEditable = !value;
                OnPropertyChanged("IsReadOnly");
            }
        }

        public bool IsLocked
        {
            get => isLocked;
            set
            {
                isLocked = value;
                OnPropertyChanged("IsLocked");
            }
        }


        /// <summary>
        /// Only subclasses set this, and no change to it is announced through PropertyChanged.
        /// </summary>
        public bool IsPrimary { get; protected set; }

        public bool IsHidden
        {
            get => isHidden;
            set
            {
                isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        public bool IsRequired
        {
            get => isRequired;
            set
            {
                isRequired = value;
                OnPropertyChanged("IsRequired");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocatorAttribute]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
