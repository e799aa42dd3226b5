/*
 * Ordered list of a table's columns or rows that also acts as their host. Adding a band sets its
 * Host to this collection, which gives the band its table and its index; removing or clearing sets
 * Host back to null. Every Add, Remove and Clear re-measures the owning table, even when nothing
 * was removed. Bands can only be appended: insertion and indexed assignment throw
 * NotSupportedException.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Norsavex;

    /// <summary>
    /// Represents a collection of bands of the Table.
    /// </summary>
    public sealed class BandCollection<TBand> : IList<TBand>, System.Collections.IList, Norsavex.Xaml.IAddChild<TBand>, Norsavex.Xaml.IAddChild, IBandHost where TBand : Band
    {
        #region Private Field

        private readonly Table table;
        private readonly List<TBand> bands;

        #endregion

        public BandCollection(Table table)
        {
            // IBandHost.Table hands this table to every band, so a null table is rejected at once.
            this.table = table ?? throw new ArgumentNullException(nameof(table));
            this.bands = new List<TBand>();
        }

        /// <summary>
        /// Gets a TBand element at the specified index.
        /// </summary>
        /// <param name="index"> Zero-based index of the element to get.</param>
        /// <returns>TBand element at the requested.</returns>
        public TBand this[int index] { get { return this.bands[index]; } }

        internal void Measure()
        {
            // Refreshes each band's LayoutSize in list order; it does not re-measure the table
            // itself.
            this.ForEach((band) => band.Measure());
        }

        #region IList<TBand> Members

        public int IndexOf(TBand item)
        {
            return this.bands.IndexOf(item);
        }

        void IList<TBand>.Insert(int index, TBand item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index throws from the list indexer before Remove runs, so in that
            // case the table is not re-measured.
            Remove(this[index]);
        }

        #endregion

        #region IList<TBand> Members

        TBand IList<TBand>.this[int index] { get { return this[index]; } set { throw new NotSupportedException(); } }

        #endregion

        #region IList Members

        int System.Collections.IList.Add(object value)
        {
            // A value that is not a TBand throws InvalidCastException; the returned index is the
            // count before adding, which is where Add places the band.
            var item = (TBand)value;
            int index = this.Count;
            Add(item);
            return index;
        }

        bool System.Collections.IList.Contains(object value)
        {
            var item = value as TBand;
            return item != null && Contains(item);
        }

        int System.Collections.IList.IndexOf(object value)
        {
            var item = value as TBand;
            return item == null ? -1 : IndexOf(item);
        }

        void System.Collections.IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool IsFixedSize { get { return false; } }

        void System.Collections.IList.Remove(object value)
        {
            // A non-TBand value becomes null, is not found and nothing is removed, though the
            // table is still re-measured.
            Remove(value as TBand);
        }

        #endregion

        #region IList Members

        object System.Collections.IList.this[int index] { get { return this[index]; } set { throw new NotSupportedException(); } }

        #endregion

        #region ICollection<TBand> Members

        public void Add(TBand item)
        {
            this.bands.Add(item);
            // Host is set before Measure so the band's Index and cell lookups already work while
            // the table re-measures.
            item.Host = this;
            this.table.Measure();
        }

        public void Clear()
        {
            try
            {
                var array = new TBand[this.Count];
                // The copy keeps the bands reachable so their Host can be cleared after the list
                // is emptied.
                this.CopyTo(array, 0);
                this.bands.Clear();
                TypeExtensions.ForEach(array, (band) => { band.Host = null; });
            }
            finally
            {
                // Runs even if detaching a band throws, so the table is always measured against
                // the emptied list.
                this.table.Measure();
            }
        }

        public bool Contains(TBand item)
        {
            return this.bands.Contains(item);
        }

        public void CopyTo(TBand[] array, int arrayIndex)
        {
            this.bands.CopyTo(array, arrayIndex);
        }

        public int Count { get { return this.bands.Count; } }

        public bool IsReadOnly { get { return false; } }

        public bool Remove(TBand item)
        {
            try
            {
                int index = this.bands.IndexOf(item);
                // IndexOf returns -1 for an absent item, so this range test is what separates
                // found from not found.
                if (0 <= index && index < Count)
                {
                    this.bands.RemoveAt(index);
                    item.Host = null;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                // Runs on both outcomes, including when the item was not in the list.
                this.table.Measure();
            }
        }

        #endregion

        #region IList Members

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            System.Array.Copy(this.bands.ToArray(), 0, array, index, this.bands.Count);
        }

        bool System.Collections.ICollection.IsSynchronized { get { return false; } }

        object System.Collections.ICollection.SyncRoot { get { return this; } }

        #endregion

        #region IEnumerable Members

        public IEnumerator<TBand> GetEnumerator()
        {
            return this.bands.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IBandHost Members

        public void AddChild(TBand child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            Add(child);
        }

        public void AddChild(object child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            // Anything that is not a TBand becomes null here and makes the typed overload throw
            // ArgumentNullException.
            AddChild(child as TBand);
        }

        Table IBandHost.Table { get { return this.table; } }

        int IBandHost.IndexOf(Band band)
        {
            // Throws InvalidCastException for a band of another type; a band of the right type
            // that is not in this list yields -1.
            return IndexOf((TBand)band);
        }

        #endregion
    }
}
