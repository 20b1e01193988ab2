using ZALNERO.Atlas.Tools;
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZALNERO.Atlas.UI
{
    public class PropertyValueBase : DependencyObject, INotifyPropertyChanged
    {
        public PropertyValueBase(Type baseObjectType, string name)
        {
            Name = name;
            BaseObjectType = baseObjectType;
        }

        public string Name { get; protected set; }
        public Type BaseObjectType { get; protected set; }
        /// <summary>
        /// Computed on every read from Name, BaseObjectType and IsRequired. Changing IsRequired
        /// raises only "IsRequired".
        /// </summary>
        public string LabelString { get { return UITools.PropertyNameToLabelString(Name, BaseObjectType, false, IsRequired); } }

        private bool isEditable;
        /// <summary>
        /// IsEditable and IsReadOnly share one state as inverses. Each setter writes the other's
        /// backing field directly, so only one PropertyChanged is raised, named after the property
        /// that was set.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                isReadOnly = !value;
                OnPropertyChanged();
            }
        }

        private bool isReadOnly;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                isEditable = !value;
                OnPropertyChanged();
            }
        }
        private bool isLocked;
        public bool IsLocked
        {
            get { return isLocked; }
            // The setters here raise PropertyChanged even when the new value equals the old one.
            set { isLocked = value; OnPropertyChanged(); }
        }

        public bool IsPrimary { get; protected set; }

        private bool isHidden;

        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                OnPropertyChanged();
            }
        }

        private bool isRequired;
        public bool IsRequired
        {
            get { return isRequired; }
            set { isRequired = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying to a local means a handler removed between the null check and Invoke cannot
            // cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
