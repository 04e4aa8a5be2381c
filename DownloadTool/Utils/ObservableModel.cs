/*
 * Change notification for the logic-scheme view models: a base class raising PropertyChanged,
 * and an ObservableCollection that also reports the items added and removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Utils
{
    /// <summary>
    /// Subclasses call OnPropertyChanged with the name of the property they just changed. When
    /// nothing is subscribed the event is null and the call does nothing.
    /// </summary>
    public abstract class AbstractModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class CollectionItemsChangedEventArgs : EventArgs
    {
        public CollectionItemsChangedEventArgs(ICollection items)
        {
            Items = items;
        }

        /// <summary>
        /// Set only by the constructor. The collection passes a one-element array for a single
        /// change and the whole former contents on Clear.
        /// </summary>
        public ICollection Items { get; private set; }
    }

    public class ImpObservableCollection<T> : ObservableCollection<T>
    {
        public event EventHandler<CollectionItemsChangedEventArgs> ItemsAdded;

        public event EventHandler<CollectionItemsChangedEventArgs> ItemsRemoved;

        public void AddRange(IEnumerable<T> items)
        {
            // Both range methods copy the input into a List first, so the source can be this
            // collection itself without breaking enumeration while items change. Each item raises
            // its own events.
            foreach (T item in new List<T>(items)) Add(item);
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            // Items not in the collection are skipped without error, because Remove just returns
            // false for them.
            foreach (T item in new List<T>(items)) Remove(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            ItemsAdded?.Invoke(this, new CollectionItemsChangedEventArgs(new T[] { item }));
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            // A replace is reported as the removal of the old item followed by the addition of the
            // new one, both after the base has raised CollectionChanged.
            ItemsRemoved?.Invoke(this, new CollectionItemsChangedEventArgs(new T[] { old }));
            ItemsAdded?.Invoke(this, new CollectionItemsChangedEventArgs(new T[] { item }));
        }

        protected override void RemoveItem(int index)
        {
            T old = this[index];
            base.RemoveItem(index);
            ItemsRemoved?.Invoke(this, new CollectionItemsChangedEventArgs(new T[] { old }));
        }

        /// <summary>Clear reports every item it removes.</summary>
        protected override void ClearItems()
        {
            // The contents are copied before base.ClearItems empties the list, so ItemsRemoved
            // handlers receive what was removed. An empty collection yields an empty array.
            T[] old = new T[Count];
            CopyTo(old, 0);
            base.ClearItems();
            ItemsRemoved?.Invoke(this, new CollectionItemsChangedEventArgs(old));
        }
    }
}
