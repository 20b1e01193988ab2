using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZALNERO.Atlas.Tools
{
    /// <summary>
    /// An observable collection that also raises PropertyChanged when a property of one of its
    /// items changes, with the item as sender and the item's event arguments.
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

        /// <summary>
        /// Raised for the collection's own properties, and for an item's with the item as sender.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, e);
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
            PropertyChanged?.Invoke(sender, e);
        }
    }
}
