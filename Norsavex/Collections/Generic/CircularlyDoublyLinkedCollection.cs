/*
 * Circular doubly linked collection of LinkedListItem nodes that tracks only the tail: Last.Next
 * is the head, and a single node links to itself. Each node records its owner, so Contains is a
 * single comparison and a node cannot join two lists. InsertEnd, InsertAfter, Remove and Clear
 * keep Owner, Count and the links in step and bump Version, which the struct enumerator checks on
 * every MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norsavex.Collections.Generic {
    /// <summary>
    /// Collection circulaire doublement liée
    /// </summary>
    public class CircularlyDoublyLinkedCollection<TItem>
        : ICollection<LinkedListItem<TItem>> {
        public LinkedListItem<TItem> Last { get; private set; }

        /// <summary>
        /// Requires node to belong to this collection and newNode to be free; either failure throws
        /// ArgumentException. Last is not moved, so calling this directly with the tail places the
        /// new node at the head.
        /// </summary>
        public void InsertAfter(LinkedListItem<TItem> node, LinkedListItem<TItem> newNode) {
            if (Contains(node)) {
                if (newNode.Owner == null) {
                    newNode.Next = node.Next;
                    newNode.Prior = node;
                    // newNode takes node.Next first, and the old successor's Prior is fixed before
                    // node.Next is overwritten; changing this order loses the successor.
                    node.Next.Prior = newNode;
                    node.Next = newNode;
                    newNode.Owner = this;
                    ++Count;
                    ++Version;
                }
                else {
                    throw new ArgumentException();
                }
            }
            else {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// An empty collection gets a self-linked node; otherwise the node goes after Last and then
        /// becomes Last.
        /// </summary>
        public void InsertEnd(LinkedListItem<TItem> node) {
            if (node.Owner == null) {
                if (Last == null) {
                    node.Prior = node;
                    node.Next = node;
                    node.Owner = this;
                    ++Count;
                    ++Version;
                }
                else {
                    this.InsertAfter(Last, node);
                }
                Last = node;
            }
            else {
                throw new ArgumentException();
            }
        }

        #region ICollection<T> Members
        /// <summary>
        /// Each value gets a new node, appended in enumeration order; a null sequence throws before
        /// anything is added.
        /// </summary>
        public void AddRange(IEnumerable<TItem> values) {
            if (values == null) {
                throw new ArgumentNullException("values");
            }

            foreach (TItem value in values) {
                this.Add(new LinkedListItem<TItem>(value));
            }
        }

        public void Add(LinkedListItem<TItem> item) {
            this.InsertEnd(item);
        }

        public void Clear() {
            // Walks Next from the tail, resetting each node after stepping past it. Last is reset
            // first, so when the walk comes back round to it, its Next is null and the loop ends
            // after resetting it a second time.
            LinkedListItem<TItem> node = Last;
            while (node != null) {
                var prev = node;
                node = node.Next;
                prev.Reset();
            }
            Last = null;
            Count = 0;
            Version++;
        }

        public bool Contains(LinkedListItem<TItem> item) {
            // Membership is the node's Owner, so no traversal is needed.
            return object.Equals(item.Owner, this);
        }

        /// <summary>
        /// Copies values in order from the head and silently stops at the end of the array.
        /// </summary>
        public void CopyTo(TItem[] array, Int32 arrayIndex) {
            int index = arrayIndex;
            int n = array.Length;
            foreach (LinkedListItem<TItem> item in this) {
                if (index >= n) {
                    break;
                }
                array[index++] = item.Value;
            }
        }

        public void CopyTo(LinkedListItem<TItem>[] array, Int32 arrayIndex) {
            int index = arrayIndex;
            int n = array.Length;

            foreach (LinkedListItem<TItem> item in this) {
                if (index >= n) {
                    break;
                }
                array[index++] = item;
            }
        }

        public Int32 Count { get; private set; }

        bool ICollection<LinkedListItem<TItem>>.IsReadOnly {
            get { return false; }
        }

        public bool Remove(LinkedListItem<TItem> item) {
            if (Contains(item)) {
                // A node linked to itself is the only one, so the collection becomes empty.
                if (item.Next == item) {
                    Last = null;
                }
                else {
                    item.Next.Prior = item.Prior;
                    item.Prior.Next = item.Next;
                    // Removing the tail makes its predecessor the new tail.
                    if (item == this.Last) {
                        Last = item.Prior;
                    }
                }

                item.Reset();
                --Count;
                ++Version;
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<TItem> Members

        public IEnumerator<LinkedListItem<TItem>> GetEnumerator() {
            return new Enumerator(this);
        }

        private int Version {
            get;
            set;
        }

        /// <summary>
        /// Walks from head to tail: the second MoveNext records the head as start, and the walk
        /// ends when Next returns to it. With one node, the second call steps back to the head and
        /// returns false.
        /// </summary>
        private struct Enumerator : IEnumerator<LinkedListItem<TItem>> {
            private readonly CircularlyDoublyLinkedCollection<TItem> list;
            private readonly int version;
            private LinkedListItem<TItem> start;

            public Enumerator(CircularlyDoublyLinkedCollection<TItem> list) {
                // The whole struct is assigned first, so the definite-assignment rules for structs
                // allow the auto-property Current to be set in the constructor.
                this = new Enumerator();
                Current = null;
                start = null;
                this.list = list;
                version = list.Version;
            }

            public LinkedListItem<TItem> Current { get; private set; }

            void IDisposable.Dispose() {
            }

            Object IEnumerator.Current {
                get { return Current; }
            }

            public Boolean MoveNext() {
                if (version == list.Version) {
                    if (Current == null) {
                        Current = list.Last;
                        if (Current == null) {
                            return false;
                        }
                        Current = Current.Next;
                    }
                    else {
                        if (start == null) {
                            start = Current;
                        }
                        Current = Current.Next;
                    }
                    return (!object.Equals(Current, start));
                }
                throw new InvalidOperationException();
            }

            public void Reset() {
                Current = null;
                start = null;
            }
        }
        #endregion IEnumerator Implementation

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion
    }
}
