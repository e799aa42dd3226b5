/*
 * A table slot that holds a stack of items, of which only the most recently added one is active.
 * Items are kept in a singly linked list from first to last, and the last one is the only item
 * whose Parent is the table. Item, the spans, LayoutSize and Arrange all read from that last item.
 * Adding moves the table parent onto the new item, and removing the last item hands it back to the
 * one before.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using Norsavex;
    using Norsavex.Xaml;

    /// <summary>
    /// Represents a class that defines a Cell's object.
    /// </summary>
    public sealed class Cell
    {
        #region Private Fields
        private readonly Table table;
        private readonly int column;
        private readonly int row;
        /// <summary>
        /// Both are null when the cell is empty; last is the active item.
        /// </summary>
        private Container first, last;
        #endregion

        public Cell(Table table, int column, int row)
        {
            this.table = table;
            this.column = column;
            this.row = row;
        }

        public Item Item { get { return this.last.Item; } }

        /// <summary>
        /// Item, ColumnSpan, RowSpan and LayoutSize all dereference last, so they need a non-empty
        /// cell; only Arrange checks for emptiness first.
        /// </summary>
        public bool IsEmpty { get { return last == null; } }

        /// <summary>
        /// Gets a column instance's index of the Table.
        /// </summary>
        public int Column { get { return column; } }

        /// <summary>
        /// Gets a row instance's index of the Table.
        /// </summary>
        public int Row { get { return row; } }

        /// <summary>
        /// Gets how many columns the instance spans.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public int ColumnSpan
        {
            get
            {
                Trace.Assert(this.last != null);
                return this.last.Item.ColumnSpan;
            }
        }

        /// <summary>
        /// Gets how many rows the instance spans.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public int RowSpan
        {
            get
            {
                Trace.Assert(this.last != null);
                return this.last.Item.RowSpan;
            }
        }

        /// <summary>
        /// Gets a Size that required layout size by the Cell.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public Size LayoutSize
        {
            get
            {
                Trace.Assert(this.last != null);
                return this.last.Item.LayoutSize;
            }
        }

        public void Add(Item item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            // An item that already has a parent is refused, so the same item cannot be active in
            // two places.
            if (item.Parent != null) throw new InvalidOperationException();

            var newItem = new Container { Item = item };
            if (this.last == null)
            {
                this.last = newItem;
                this.first = newItem;
            }
            else
            {
                // Detaching the old top item first keeps the table parent on a single item of the
                // stack.
                this.last.SetParent(null);
                this.last.Next = newItem;
                this.last = newItem;
            }
            this.last.SetParent(this.table);
        }

        public void Remove(Item item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (IsEmpty) return;

            // p trails e by one node so the matched node can be unlinked; an item that is not in
            // the stack leaves the cell unchanged.
            Container e = this.first, p = null;
            do
            {
                if (object.Equals(e.Item, item))
                {
                    if (p == null)
                    {
                        // Removing the head; if it was also the only node, the cell becomes empty.
                        this.first = e.Next;
                        if (this.first == null)
                        {
                            this.last = null;
                        }
                    }
                    else
                    {
                        p.Next = e.Next;
                        if (p.Next == null)
                        {
                            // Removing the tail makes the previous node the new active item.
                            this.last = p;
                        }
                    }
                    e.SetParent(null);
                    if (this.last != null)
                    {
                        // Gives the current top item the table as parent; when a middle item was
                        // removed the top is unchanged and its parent setter is simply called
                        // again with the table.
                        this.last.SetParent(this.table);
                    }
                    return;
                }
                p = e;
                e = e.Next;
            } while (e != null);
        }

        /// <summary>
        /// Arranges an item's place in the arrange bounds.
        /// </summary>
        /// <param name="arrangeBounds">A bounds of the instance.</param>
        public void Arrange(Rectangle arrangeBounds)
        {
            // An empty cell has nothing to arrange.
            if (this.last == null) return;
            var item = this.last.Item;
            if (item == null) return;
            item.Arrange(arrangeBounds);
        }

        private class Container
        {
            public Item Item { get; set; }
            public Container Next { get; set; }

            public void SetParent(IItem parent)
            {
                this.Item.Parent = parent;
            }
        }
    }
}
