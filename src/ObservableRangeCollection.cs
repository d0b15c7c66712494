/*
 * Extends ObservableCollection with edits that skip change notifications. The silent insert and
 * remove methods act on the inner Items list directly. BeginSilentOperation returns a disposable
 * scope that counts nesting. Only when the outermost scope is disposed is a single Count, indexer
 * and Reset notification raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ElneTo
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() : base()
        {

        }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {

        }

        public SilentOperationScope BeginSilentOperation()
        {
            // Throws if called while a CollectionChanged handler is running in a state that
            // forbids changes.
            CheckReentrancy();
            return new SilentOperationScope(this);
        }

        public void SilentInsertItem(T item, int index)
        {
            Items.Insert(index, item);
        }

        public void SilentRemoveItem(T item)
        {
            Items.Remove(item);
        }

        public void SilentRemoveItem(int index)
        {
            Items.RemoveAt(index);
        }

        private void EndSilentOperation()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset tells listeners to re-read the whole list, since the individual silent changes
            // were never reported.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public sealed class SilentOperationScope : IDisposable
        {
            private ObservableRangeCollection<T> observableRangeCollection;

            public SilentOperationScope(ObservableRangeCollection<T> parent)
            {
                observableRangeCollection = parent;
                observableRangeCollection.nestingDepth++;
            }

            public void Dispose()
            {
                // Inner scopes only decrement the count. For example, with two open scopes the
                // first dispose leaves 1 and raises nothing, and the second reaches 0 and raises
                // the notifications.
                if (--observableRangeCollection.nestingDepth == 0)
                    observableRangeCollection.EndSilentOperation();
            }
        }

        private int nestingDepth = 0;
    }
}
