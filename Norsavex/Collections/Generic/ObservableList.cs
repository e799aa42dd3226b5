/*
 * Observable list over a private List<TItem>. Inserts, removals, sets, clears, moves, sorts and
 * filter changes raise Changed through the keyed AddHandler/Invoke calls, unless a nested lock
 * counter is above zero. Items implementing INotifyPropertyChanged are subscribed while they are
 * in the list, so their property changes surface as ItemChanged with the item's index. Filter
 * swaps in a snapshot that all reads, enumeration and Sort use; while it exists, IsReadOnly is
 * true and every Core mutator throws through Check. IAddChild routes to Add, and IElementCreator
 * routes to the creator delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Norsavex.ComponentModel;

namespace Norsavex.Collections.Generic {
    public class ObservableList<TItem>
        : Entity, IList, IList<TItem>, IObservableEnumerable, INotifyCollectionItemChanged, Norsavex.Xaml.IAddChild<TItem>, Norsavex.Xaml.IAddChild, IElementCreator {
        #region private datas

        private readonly System.Collections.Generic.List<TItem> items;
        private readonly Func<TItem> creator;
        /// <summary>
        /// Non-null while a filter is active: a copy of the matching items that replaces items for
        /// reads, enumeration and Sort.
        /// </summary>
        private System.Collections.Generic.List<TItem> filtered;
        /// <summary>
        /// default(TItem), reported as the missing side of insert and delete events.
        /// </summary>
        private readonly TItem noItem;
        private int lockCounter;

        #endregion private datas

        #region new

        public ObservableList() {
            items = new System.Collections.Generic.List<TItem>();
            noItem = default(TItem);
        }

        public ObservableList(Func<TItem> creator)
            : this() {
            this.creator = creator;
        }

        public ObservableList(IEnumerable<TItem> enumerable, Func<TItem> creator = null)
            : this(creator) {
            // Initial items are added and wired directly, so construction raises no Changed event.
            items.AddRange(enumerable);
            items.ForEach(i => this.WireEvent(i, true));
        }

        #endregion new

        #region utilities

        /// <summary>
        /// Does nothing when newIndex is out of range, or when the item is missing or already at
        /// that index. Example, [a,b,c] Move(a,2): RemoveAt(0) gives [b,c], Insert(2,a) gives
        /// [b,c,a]; the delete and insert events are suppressed, and one MoveItem event from 0 to 2
        /// follows.
        /// </summary>
        public void Move(TItem item, int newIndex) {
            int count = this.Count;
            if (0 <= newIndex && newIndex < count) {
                int oldIndex = this.IndexOf(item);
                if (newIndex != oldIndex && 0 <= oldIndex && oldIndex < count) {
                    this.LockChangedEvents();
                    try {
                        this.RemoveAt(oldIndex);
                        this.Insert(newIndex, item);
                    }
                    finally {
                        // Placed in finally so that a throwing mutator, for example under a
                        // filter, still balances the counter; false avoids a Reset on top of the
                        // MoveItem event.
                        this.UnlockChangedEvents(false);
                    }

                    OnChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.MoveItem, oldIndex, newIndex, item, null));
                }
            }
        }

        /// <summary>
        /// Sorts the visible list in place; with a filter active, only the snapshot is reordered
        /// and items keeps its order.
        /// </summary>
        public void Sort(Comparison<TItem> comparison) {
            (this.filtered ?? this.items).Sort(comparison);
            OnChanged(ObservableEnumerableChangedEventArgs.Reset);
        }

        public void Filter(Predicate<TItem> predicate) {
            // Builds a new snapshot on each call; it cannot go stale through this list, because
            // the mutators throw until ClearFilter.
            this.filtered = this.items.FindAll(predicate);
            OnChanged(ObservableEnumerableChangedEventArgs.Reset);
        }

        public void ClearFilter() {
            this.filtered = null;
            OnChanged(ObservableEnumerableChangedEventArgs.Reset);
        }

        #endregion utilities

        #region changed event methodes

        public void LockChangedEvents() {
            this.lockCounter++;
        }

        /// <summary>
        /// Extra unlocks at zero are ignored. Only the outermost unlock can raise an event, and
        /// only when reset is true; events suppressed in the meantime are dropped, not replayed.
        /// </summary>
        public void UnlockChangedEvents(bool reset) {
            if (this.lockCounter > 0) {
                this.lockCounter--;
                if (this.lockCounter == 0 && reset) {
                    this.OnChanged(ObservableEnumerableChangedEventArgs.Reset);
                }
            }
        }

        /// <summary>
        /// Suppresses the insert event of each Add and ends with one Reset, unless an outer lock is
        /// still held. If the sequence throws, the items already added stay.
        /// </summary>
        public void AddRange(IEnumerable<TItem> enumerable) {
            this.LockChangedEvents();
            try {
                foreach (TItem item in enumerable) {
                    this.Add(item);
                }
            }
            finally {
                this.UnlockChangedEvents(true);
            }
        }
        #endregion changed event methodes

        /// <summary>
        /// index addresses items directly, which matches the visible list because Check rules out a
        /// filter. An item equal to the current one by object.Equals changes nothing and raises
        /// nothing.
        /// </summary>
        protected virtual void SetCore(TItem item, int index) {
            this.Check();

            TItem oldItem = items[index];
            if (!object.Equals(oldItem, item)) {
                items[index] = item;
                // The outgoing item is unwired so its later property changes stop reaching this
                // list.
                WireEvent(oldItem, false);
                WireEvent(item, true);
                OnChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.SetItem, index, -1, oldItem, item));
            }
        }

        protected virtual void InsertCore(TItem item, int index) {
            this.Check();

            items.Insert(index, item);
            WireEvent(item, true);
            OnChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.InsertItem, -1, index, noItem, item));
        }

        protected virtual bool RemoveCore(TItem item, int index) {
            this.Check();

            // An out-of-range index, such as -1 from IndexOf for a missing item, returns false and
            // raises no event.
            if (index >= 0 && index < items.Count) {
                items.RemoveAt(index);
                WireEvent(item, false);
                OnChanged(new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.DeleteItem, index, -1, item, noItem));
                return true;
            }

            return false;
        }

        protected virtual void ClearCore() {
            this.Check();

            if (this.items.Count > 0) {
                // Items are unwired before the list is emptied, while they can still be reached;
                // an empty list raises no Reset.
                this.items.ForEach(i => { this.WireEvent(i, false); });
                this.items.Clear();
                this.OnChanged(ObservableEnumerableChangedEventArgs.Reset);
            }
        }

        #region event mechanism

        private void OnChanged(ObservableEnumerableChangedEventArgs e) {
            if (this.lockCounter == 0) {
                Invoke(GenericEventKeys.ChangedKey, e);
            }
        }

        /// <summary>
        /// Not gated by lockCounter, so item changes are reported even during a batch.
        /// </summary>
        private void OnItemChanged(CollectionItemChangedEventArgs e) {
            Invoke(GenericEventKeys.ItemChangedKey, e);
        }

        private void WireEvent(TItem item, bool wire) {
            // Items that are null or do not implement INotifyPropertyChanged are kept but never
            // raise ItemChanged.
            INotifyPropertyChanged notify = item as INotifyPropertyChanged;
            if (notify != null) {
                if (wire) {
                    notify.PropertyChanged += ItemPropertyChanged;
                }
                else {
                    notify.PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Looks up the index in the visible list; a sender that is filtered out or no longer
            // present gives -1 and no event. With duplicates, the first occurrence is reported.
            Int32 index = this.IndexOf((TItem)sender);
            if (0 <= index && index < this.Count) {
                OnItemChanged(new CollectionItemChangedEventArgs(index, sender));
            }
        }

        #endregion event mechanism

        private void Check() {
            if (this.filtered != null) {
                throw new InvalidOperationException();
            }
        }

        #region INotifyCollectionItemChanged

        public void RaiseItemChanged(CollectionItemChangedEventArgs e) {
            this.OnItemChanged(e);
        }

        #endregion INotifyCollectionItemChanged

        #region IList Implementation

        public Int32 IndexOf(TItem item) {
            return (this.filtered ?? this.items).IndexOf(item);
        }

        public void Insert(Int32 index, TItem item) {
            this.InsertCore(item, index);
        }

        public void RemoveAt(Int32 index) {
            // The indexer reads the item first, so a bad index throws there before RemoveCore
            // runs.
            this.RemoveCore(this[index], index);
        }

        public TItem this[Int32 index] {
            get { return (this.filtered ?? this.items)[index]; }
            set { this.SetCore(value, index); }
        }

        /// <summary>
        /// Appends at the current Count and returns that index; a value that is not a TItem fails
        /// the cast.
        /// </summary>
        int IList.Add(object value) {
            var index = this.Count;
            this.InsertCore((TItem)value, index);
            return index;
        }

        bool IList.Contains(object value) {
            // Null passes only for a reference-type TItem, so the cast cannot fail; any other
            // foreign value gives false.
            return (value is TItem || (!typeof(TItem).IsValueType && value == null)) && this.Contains((TItem)value);
        }

        int IList.IndexOf(object value) {
            return (value is TItem || (!typeof(TItem).IsValueType && value == null)) ? this.IndexOf((TItem)value) : -1;
        }

        void IList.Insert(int index, object value) {
            this.InsertCore((TItem)value, index);
        }

        bool IList.IsFixedSize {
            get { return false; }
        }

        void IList.Remove(object value) {
            this.Remove((TItem)value);
        }

        object IList.this[int index] {
            get { return this[index]; }
            set { this[index] = (TItem)value; }
        }
        #endregion IList Implementation

        #region ICollection<T> Members

        public void Add(TItem item) {
            this.InsertCore(item, this.Count);
        }

        public void Clear() {
            this.ClearCore();
        }

        public Boolean Contains(TItem item) {
            return (this.filtered ?? this.items).Contains(item);
        }

        public void CopyTo(TItem[] array, Int32 arrayIndex) {
            (this.filtered ?? this.items).CopyTo(array, arrayIndex);
        }

        public Int32 Count {
            get { return (this.filtered ?? this.items).Count; }
        }

        public Boolean IsReadOnly {
            get { return this.filtered != null; }
        }

        public Boolean Remove(TItem item) {
            // A missing item yields index -1, which RemoveCore turns into false.
            return this.RemoveCore(item, this.IndexOf(item));
        }

        void ICollection.CopyTo(Array array, Int32 index) {
            ((ICollection)(this.filtered ?? this.items)).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized {
            get { return false; }
        }

        object ICollection.SyncRoot {
            get { return this; }
        }

        #endregion ICollection<T> Members

        #region IEnumerable Members

        public IEnumerator<TItem> GetEnumerator() {
            return (this.filtered ?? this.items).GetEnumerator();
        }
        #endregion IEnumerable Members

        #region IEnumerator Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion IEnumerator Members

        #region events

        public event EventHandler<ObservableEnumerableChangedEventArgs> Changed {
            add { AddHandler(GenericEventKeys.ChangedKey, value); }
            remove { RemoveHandler(GenericEventKeys.ChangedKey, value); }
        }

        public event EventHandler<CollectionItemChangedEventArgs> ItemChanged {
            add { AddHandler(GenericEventKeys.ItemChangedKey, value); }
            remove { RemoveHandler(GenericEventKeys.ItemChangedKey, value); }
        }

        #endregion events

        #region IAddChild Implementation

        void Norsavex.Xaml.IAddChild<TItem>.AddChild(TItem child) {
            this.Add(child);
        }

        void Xaml.IAddChild.AddChild(object child) {
            ((Norsavex.Xaml.IAddChild<TItem>)this).AddChild((TItem)child);
        }

        #endregion IAddChild Implementation

        #region IElementCreator Implementation

        bool IElementCreator.CanCreate {
            get { return this.creator != null; }
        }

        object IElementCreator.New() {
            // Uses the delegate given to the constructor; CanCreate reports whether one was given.
            return this.creator();
        }

        #endregion IElementCreator Implementation
    }
}
