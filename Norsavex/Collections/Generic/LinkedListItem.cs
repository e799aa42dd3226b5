/*
 * Node for CircularlyDoublyLinkedCollection holding a settable value, its links and an owner. Only
 * the assembly may set the links and the owner, so other code can read a node but cannot rewire
 * it.
 */
using System.Collections.Generic;

namespace Norsavex.Collections.Generic {

    public sealed class LinkedListItem<TItem> {
        #region new
        public LinkedListItem(TItem value) {
            this.Value = value;
        }
        #endregion new

        #region public properties

        public TItem Value { get; set; }

        public LinkedListItem<TItem> Prior { get; internal set; }

        public LinkedListItem<TItem> Next { get; internal set; }

        #endregion public properties

        #region internal

        /// <summary>
        /// Null while the node is free; the collection refuses to insert a node whose owner is set.
        /// </summary>
        internal ICollection<LinkedListItem<TItem>> Owner { get; set; }

        #endregion internal

        #region utilities

        public static implicit operator TItem(LinkedListItem<TItem> item) {
            return item.Value;
        }

        public static implicit operator LinkedListItem<TItem>(TItem value) {
            // Each conversion creates a new, unowned node.
            return new LinkedListItem<TItem>(value);
        }

        #endregion

        #region delete

        public void Delete() {
            if (this.Owner != null) {
                // Goes through the owner's Remove, which unlinks the node and resets it; a free
                // node is left alone.
                this.Owner.Remove(this);
            }
        }

        internal void Reset() {
            this.Owner = null;
            this.Next = null;
            this.Prior = null;
        }

        #endregion delete
    }
}
