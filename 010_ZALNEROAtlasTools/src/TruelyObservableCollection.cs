using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZALNERO.Atlas.Tools
{
    /// <summary>
    /// An observable collection that also raises PropertyChanged when a property of one of its
    /// items changes, with the item's event arguments.
    /// </summary>
    public class TruelyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public TruelyObservableCollection()
        {
        }

        public TruelyObservableCollection(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public new event PropertyChangedEventHandler PropertyChanged
        {
            add => base.PropertyChanged += value;
            remove => base.PropertyChanged -= value;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            foreach (T item in e.OldItems ?? new T[0])
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }

            foreach (T item in e.NewItems ?? new T[0])
            {
                item.PropertyChanged += ItemPropertyChanged;
            }

            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }

            base.ClearItems();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }
    }
}
