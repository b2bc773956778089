/*
 * AddRange appends to the protected Items list, which raises no per-item events, and then raises
 * Count, the indexer and one collection change. ReplaceRange clears the list and refills it
 * through AddRange with a Reset notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace RalroLin.Helpers
{
    /// <summary>
    /// An ObservableCollection that adds or replaces many items with one change notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            // Throws if a CollectionChanged handler is changing the collection, as
            // ObservableCollection's own methods do.
            CheckReentrancy();
            var items = collection.ToList();
            var startIndex = Count;
            foreach (var item in items)
            {
                Items.Add(item);
            }
            // An empty Add changes nothing and raises no events; an empty Reset still notifies,
            // since ReplaceRange has just cleared the items.
            if (items.Count == 0 && notificationMode == NotifyCollectionChangedAction.Add)
            {
                return;
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Adding 3 items to 5 reports all 3 at startIndex 5.
            OnCollectionChanged(notificationMode == NotifyCollectionChangedAction.Add
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, startIndex)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            // Copied before Items.Clear, so a source that is a query over this same collection
            // still reads the old items.
            var items = collection.ToList();
            Items.Clear();
            AddRange(items, NotifyCollectionChangedAction.Reset);
        }
    }
}
