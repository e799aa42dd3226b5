/*
 * Steps through an array in index order as a value-type enumerator; a null array behaves as empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace Norsavex.Collections.Generic {
    public struct ArrayEnumerator<TItem> : IEnumerator<TItem> {
        private readonly TItem[] items;
        private int index;

        #region new

        public ArrayEnumerator(TItem[] items) {
            this.items = items;
            // Index -1 sits before the first element, so the first MoveNext lands on 0; Reset
            // restores this state.
            this.index = -1;
        }

        #endregion new

        #region binding

        public TItem Current {
            get { return this.items[this.index]; }
        }

        public void Dispose() {
        }

        object System.Collections.IEnumerator.Current {
            get { return this.Current; }
        }

        public bool MoveNext() {
            // The null check short-circuits, so a null array ends at once without advancing index.
            return (this.items != null) && (++this.index < this.items.Length);
        }

        public void Reset() {
            this.index = -1;
        }
        #endregion binding

    }
}
