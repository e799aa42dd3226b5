/*
 * Holds the ordered columns of a list view and tells an owner about each addition, removal and
 * clear. Columns come either from callers, in code or through AddChild, or from ColumnsSource once
 * it is set to a sequence of ListViewColumnPrototype, with one column built per prototype. While a
 * source is set, callers cannot change the collection. Only the source's Changed events, when it
 * is observable, add or remove columns then. Every change goes through AddCore, RemoveCore or
 * ClearCore, which update the list and notify the owner together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
    public sealed class ListViewColumnCollection: ICollection<ListViewColumn>, IAddChild<ListViewColumn>
    {
        /// <summary>
        /// The order of this list is the order that the indexer, IndexOf and enumeration expose.
        /// </summary>
        private readonly List<ListViewColumn> items;
        private readonly IListViewColumnCollectionOwner owner;
        /// <summary>
        /// Null unless bound. A value that is not a sequence of prototypes is stored as null, so
        /// the collection then becomes empty but writable.
        /// </summary>
        private IEnumerable<ListViewColumnPrototype> columnsSource;

        public ListViewColumnCollection(IListViewColumnCollectionOwner owner)
        {
            this.owner = owner;
            this.items = new List<ListViewColumn>();
        }

        public object ColumnsSource
        {
            get
            {
                return columnsSource;
            }
            set
            {
                if (Equals(columnsSource, value))
                    return;

                // Unsubscribing before the field changes detaches the old source, and subscribing
                // afterwards attaches the new one. The reset then rebuilds all columns from
                // scratch.
                WireColumnsSourceEvents(false);
                columnsSource = value as IEnumerable<ListViewColumnPrototype>;
                WireColumnsSourceEvents(true);
                ResetListViewColumns();
            }
        }

        public ListViewColumn this[int index] => items[index];

        public int IndexOf(ListViewColumn column)
        {
            return items.IndexOf(column);
        }

        /// <summary>
        /// The index is the position after removal. With [A, B, C], SetColumnIndex(2, A) first
        /// leaves [B, C], then inserts A to give [B, C, A]. The owner is not notified, and this
        /// works even while a source is bound.
        /// </summary>
        public void SetColumnIndex(int index, ListViewColumn item)
        {
            items.Remove(item);
            items.Insert(index, item);
        }

        private bool ConnectedToSource => columnsSource != null;

        /// <summary>
        /// Returns the first column whose Match accepts the prototype, or null if none does. The
        /// search is a linear scan.
        /// </summary>
        private ListViewColumn FindBy(ListViewColumnPrototype prototype)
        {
            foreach (var item in this)
            {
                if (item.Match(prototype))
                    return item;
            }

            return null;
        }

        private void AddCore(ListViewColumn item)
        {
            // A column that is already present is ignored silently, so the owner is notified only
            // for columns that are actually added.
            if (Contains(item))
                return;

            items.Add(item);
            owner.NotifyAdded(item);
        }

        private bool RemoveCore(ListViewColumn item)
        {
            if (items.Remove(item))
            {
                owner.NotifyRemoved(item);
                return true;
            }
            return false;
        }

        private void ClearCore()
        {
            // An already empty collection sends no NotifyCleared.
            if (Count <= 0)
                return;

            items.Clear();
            owner.NotifyCleared();
        }

        private void WireColumnsSourceEvents(bool wire)
        {
            var observableEnumerable = columnsSource as IObservableEnumerable;
            if (observableEnumerable != null)
            {
                if (wire)
                    observableEnumerable.Changed += ColumnsSourceObservableChanged;
                else
                    observableEnumerable.Changed -= ColumnsSourceObservableChanged;
            }
        }

        private void AddListViewColumn(ListViewColumnPrototype prototype)
        {
            // Each prototype may produce at most one column, so a second prototype matching an
            // existing column throws.
            if (FindBy(prototype) != null)
                throw new InvalidOperationException();

            AddCore(new ListViewColumn(prototype));
        }

        private void RemoveListViewColumn(ListViewColumnPrototype prototype)
        {
            var item = FindBy(prototype);

            if (item != null)
                RemoveCore(item);
        }

        private void ResetListViewColumns()
        {
            // EndUpdate sits in finally so the owner leaves update mode even on the early return
            // for a null source, or when a duplicate prototype throws partway through.
            owner.BeginUpdate();
            try
            {
                ClearCore();

                if (columnsSource == null)
                    return;

                foreach (var prototype in columnsSource)
                {
                    AddListViewColumn(prototype);
                }
            }
            finally
            {
                owner.EndUpdate();
            }
        }

        void ICollection<ListViewColumn>.Add(ListViewColumn item)
        {
            // Manual edits are refused while a source is bound, which matches IsReadOnly, so the
            // columns cannot drift away from the source.
            if (ConnectedToSource)
                throw new InvalidOperationException();

            AddCore(item);
        }

        void ICollection<ListViewColumn>.Clear()
        {
            if (ConnectedToSource)
                throw new InvalidOperationException();

            ClearCore();
        }

        public bool Contains(ListViewColumn item)
        {
            return items.Contains(item);
        }

        void ICollection<ListViewColumn>.CopyTo(ListViewColumn[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public int Count => items.Count;

        bool ICollection<ListViewColumn>.IsReadOnly => ConnectedToSource;

        bool ICollection<ListViewColumn>.Remove(ListViewColumn item)
        {
            if (ConnectedToSource)
                throw new InvalidOperationException();

            return RemoveCore(item);
        }

        public IEnumerator<ListViewColumn> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Children added this way go through the guarded Add, so they are also rejected once a
        /// source is bound.
        /// </summary>
        public void AddChild(ListViewColumn child)
        {
            ((ICollection<ListViewColumn>)this).Add(child);
        }

        void IAddChild.AddChild(object child)
        {
            // A child that is not a ListViewColumn fails the cast with an InvalidCastException.
            AddChild((ListViewColumn)child);
        }

        /// <summary>
        /// New columns are appended at the end whatever their position in the source, and these
        /// changes are not wrapped in BeginUpdate/EndUpdate. Change types other than these four are
        /// ignored.
        /// </summary>
        private void ColumnsSourceObservableChanged(object sender, ObservableEnumerableChangedEventArgs e)
        {
            switch (e.ChangedType)
            {
                case ObservableEnumerableChangedType.Add:
                    {
                        AddListViewColumn(e.NewItem as ListViewColumnPrototype);
                        break;
                    }
                case ObservableEnumerableChangedType.Replace:
                    {
                        // Removing before adding matters here: if the new prototype matches the
                        // old column, adding first would throw.
                        RemoveListViewColumn(e.OldItem as ListViewColumnPrototype);
                        AddListViewColumn(e.NewItem as ListViewColumnPrototype);
                        break;
                    }
                case ObservableEnumerableChangedType.Remove:
                    {
                        RemoveListViewColumn(e.OldItem as ListViewColumnPrototype);
                        break;
                    }
                case ObservableEnumerableChangedType.Reset:
                    {
                        ResetListViewColumns();
                        break;
                    }
            }
        }
    }
}
