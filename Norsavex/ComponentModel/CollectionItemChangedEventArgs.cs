/*
 * Event data naming the index and item of one changed collection element;
 * MultiBindingConnectionProvider receives it through ListItemChanged and reports it as a plain
 * value change.
 */
using System;

namespace Norsavex.ComponentModel {
    public sealed class CollectionItemChangedEventArgs : EventArgs {
        private readonly int index;
        private readonly object item;

        public int Index {
            get {
                return index;
            }
        }

        public object Item {
            get {
                return item;
            }
        }

        public CollectionItemChangedEventArgs(int index, object item) {
            this.index = index;
            this.item = item;
        }
    }
}
