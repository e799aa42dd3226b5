/*
 * Fixed-size ring buffer that keeps the last capacity items and evicts the oldest once full. While
 * filling, items sit in slots 0..Count-1 and Position stays 0; after that, Position marks the
 * oldest slot and advances with each Add. CopyTo and the enumerator both read from oldest to
 * newest, starting at Position and wrapping to slot 0. Clear and Add bump Version, so an open
 * enumerator throws on its next MoveNext or Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Norsavex.Collections.Generic {
    public sealed class CircularBuffer<TItem> : System.Collections.Generic.IEnumerable<TItem>, ICollection {
        #region datas
        private readonly TItem[] items;
        private readonly int capacity;
        private object syncRoot;

        #endregion datas

        #region new

        public CircularBuffer(int capacity) {
            this.items = new TItem[capacity];
            this.capacity = capacity;
            Position = 0;
            Count = 0;
        }

        #endregion new

        #region methodes

        public void Clear() {
            for (int i = 0; i < this.capacity; i++) {
                this.items[i] = default(TItem);
            }

            Position = 0;
            Count = 0;
            ++Version;
        }

        //retourne la valeur ecrasée ou default(TItem)
        public TItem Add(TItem item) {
            int index;

            // Full: overwrite the oldest slot and move Position past it. Example, capacity 3,
            // Position 2: slot 2 is written and Position wraps to 0, which now holds the oldest
            // item.
            if (Count == this.capacity) {
                //on ecrase la valeur la plus ancienne
                index = Position++;
                if (Position == this.capacity) {
                    Position = 0;
                    index = this.capacity - 1;
                }
            }
            else {
                //la position = count, mais on doit traiter avant l'initial de count
                index = Count++;
            }

            TItem old = this.items[index];
            this.items[index] = item;
            ++Version;
            return old;
        }

        #endregion methodes

        #region properties

        /// <summary>
        /// Physical index of the oldest item; nonzero only after the buffer has filled.
        /// </summary>
        private int Position {
            get;
            set;
        }

        /// <summary>
        /// Reads a physical slot, not a logical position; the enumerator passes slot indices that
        /// it wraps itself.
        /// </summary>
        TItem this[int index] {
            get { return this.items[index]; }
        }

        public void CopyTo(Array array, int index) {
            // Two copies cover the wrap. Example, capacity 4, full, Position 1: first = 3 copies
            // slots 1-3, then 1 item comes from slot 0. When not full, Position is 0, so first =
            // Count and the second copy moves nothing.
            int first = Math.Min(this.Count, this.capacity - Position);
            Array.Copy(this.items, Position, array, index, first);
            Array.Copy(this.items, 0, array, index + first, this.Count - first);
        }

        public int Count {
            get;
            private set;
        }

        bool ICollection.IsSynchronized {
            get { return false; }
        }

        public object SyncRoot {
            get {
                if (this.syncRoot == null) {
                    // CompareExchange lets only the first racing caller store its object; every
                    // later read returns that same object.
                    Interlocked.CompareExchange(ref this.syncRoot, new object(), null);
                }

                return this.syncRoot;
            }
        }

        private int Version {
            get;
            set;
        }
        #endregion properties

        #region IEnumerable implementation

        private struct EnumeratorImpl : IEnumerator<TItem> {
            private readonly CircularBuffer<TItem> buffer;
            private readonly int version;
            private readonly int last;
            private int index;
            private const int Unknown = -1;

            public EnumeratorImpl(CircularBuffer<TItem> buffer) {
                this.buffer = buffer;
                this.version = buffer.Version;
                this.index = Unknown;

                // last is the slot of the newest item. Example, capacity 3, full, Position 1: tmp
                // = 4 wraps to 1, last = 0, so the walk visits 1, 2, 0. An empty buffer gives last
                // = -1.
                int tmp = buffer.Position + buffer.Count;
                if (tmp > buffer.capacity) {
                    tmp -= buffer.capacity;
                }

                this.last = tmp - 1;
            }

            private void CheckVersion() {
                if (this.version != this.buffer.Version) {
                    throw new System.InvalidOperationException();
                }
            }

            public void Dispose() {
            }

            public TItem Current {
                get { return this.buffer[this.index]; }
            }

            object System.Collections.IEnumerator.Current {
                get { return this.Current; }
            }

            public bool MoveNext() {
                CheckVersion();

                // The first call starts at the oldest slot and succeeds only if there is an item.
                if (this.index == Unknown) {
                    this.index = this.buffer.Position;
                    return (this.buffer.Count > 0);
                }

                Debug.Assert(this.index >= 0);

                // Stops after the newest slot; otherwise steps forward, wrapping past the end to
                // slot 0.
                if (this.index != this.last) {
                    this.index++;
                    if (this.index == this.buffer.capacity) {
                        this.index = 0;
                    }
                    return true;
                }

                return false;
            }

            public void Reset() {
                CheckVersion();
                this.index = Unknown;
            }
        }

        public System.Collections.Generic.IEnumerator<TItem> GetEnumerator() {
            return new EnumeratorImpl(this);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        #endregion IEnumerable implementation
    }
}
