/*
 * Event data describing a change to an observable sequence: the kind of change, the old and new
 * indices, and the old and new items.
 */
using System;

namespace Norsavex.ComponentModel {

    public sealed class ObservableEnumerableChangedEventArgs : EventArgs {

        /// <summary>
        /// Shared instance for a reset, with both indices -1 and both items null; the type has no
        /// mutable state, so one instance can be reused.
        /// </summary>
        public static readonly ObservableEnumerableChangedEventArgs Reset = new ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType.Reset, -1, -1, null, null);
        private readonly ObservableEnumerableChangedType changedType;
        private readonly int oldIndex;
        private readonly int newIndex;
        private readonly object oldItem;
        private readonly object newItem;

        public ObservableEnumerableChangedEventArgs(ObservableEnumerableChangedType changedType, int oldIndex, int newIndex, object oldItem, object newItem) {
            this.changedType = changedType;
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
            this.oldItem = oldItem;
            this.newItem = newItem;
        }

        public ObservableEnumerableChangedType ChangedType => this.changedType;

        public int OldIndex => this.oldIndex;

        public int NewIndex => this.newIndex;

        public object OldItem => this.oldItem;

        public object NewItem => this.newItem;

    }

}
