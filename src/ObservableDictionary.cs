/*
 * Wraps a private Dictionary and passes all reads straight to it. Each change (indexer set, Add,
 * Remove, Clear) updates the inner dictionary first and then calls Notify. Notify raises
 * PropertyChanged for "Count" when the number of entries changed, then for "Item[]", and then
 * CollectionChanged with the matching action. Replacing a value through the indexer leaves Count
 * unchanged, so it skips the "Count" event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ElneTo
{
    /// <summary>
    /// A dictionary that tells bindings when an entry is added, replaced or removed, so a binding
    /// to this[key] updates when a cell provider fills the dictionary after the row is shown.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting a key that exists replaces its value; any other key is added.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set
            {
                // A Replace event carries both the new pair and the old pair. For example,
                // changing "a" from 1 to 2 sends new (a,2) and old (a,1), and no Count event.
                if (dictionary.TryGetValue(key, out TValue old))
                {
                    dictionary[key] = value;
                    Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old)), false);
                }
                else
                {
                    // A new key goes through Add, so it raises the same Add and Count events as a
                    // direct call.
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys => dictionary.Keys;
        public ICollection<TValue> Values => dictionary.Values;
        public int Count => dictionary.Count;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // Dictionary.Add throws on a duplicate key before Notify runs, so a failed add raises
            // no events.
            dictionary.Add(key, value);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)), true);
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            // A missing key returns false and raises no events.
            if (!dictionary.TryGetValue(key, out TValue old))
                return false;
            dictionary.Remove(key);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, old)), true);
            return true;
        }

        /// <summary>
        /// Both the key and the value must match. Removing (a,5) while "a" maps to 1 returns false
        /// and keeps the entry.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public void Clear()
        {
            dictionary.Clear();
            // Reset and Count are raised even when the dictionary was already empty.
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        public bool ContainsKey(TKey key) => dictionary.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => dictionary.TryGetValue(key, out value);
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => dictionary.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => dictionary.GetEnumerator();

        /// <summary>
        /// "Item[]" makes bindings to the indexer read their key again.
        /// </summary>
        private void Notify(NotifyCollectionChangedEventArgs e, bool countChanged)
        {
            // Handlers run after the change, so reading Count or this[key] inside them gives the
            // updated contents.
            if (countChanged)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            CollectionChanged?.Invoke(this, e);
        }
    }
}
