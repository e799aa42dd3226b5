/*
 * Holds a folder's ordered children and keeps each child's Owner in step with membership.
 * Insertions require a detached node, then set Owner and send an insert notice with the new index.
 * Removal sends a delete notice before clearing Owner. As a result, a node added through these
 * methods sits in at most one collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norsavex.RCI
{
    class NodeCollection : IEnumerable<Node>
    {
        private readonly Folder owner;

        private readonly List<Node> items;

        public NodeCollection(Folder owner)
        {
            this.owner = owner;
            items = new List<Node>();
        }

        /// <summary>
        /// Appends the item. The notice index is the count before adding, for example 3 for a
        /// fourth child.
        /// </summary>
        public void Add(Node item)
        {
            if (!(item.Owner is null))
                throw new InvalidOperationException();
            int index = items.Count;
            items.Add(item);
            item.Owner = owner;
            owner.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateInsert(item, index));
        }

        /// <summary>
        /// Inserts right after the given node, for example at index 2 when after sits at 1. Throws
        /// if after is not a child of this collection.
        /// </summary>
        public void AddAfter(Node item, Node after)
        {
            if (!(item.Owner is null))
                throw new InvalidOperationException();
            int index = items.IndexOf(after);
            if (index < 0)
                throw new InvalidOperationException();
            index++;
            items.Insert(index, item);
            item.Owner = owner;
            owner.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateInsert(item, index));
        }

        public void AddBefore(Node item, Node before)
        {
            if (!(item.Owner is null))
                throw new InvalidOperationException();
            int index = items.IndexOf(before);
            if (index < 0)
                throw new InvalidOperationException();
            items.Insert(index, item);
            item.Owner = owner;
            owner.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateInsert(item, index));
        }

        /// <summary>
        /// The notice goes out while Owner is still set, so handlers can still see where the node
        /// was. Throws if item is not a child of this collection.
        /// </summary>
        public void Remove(Node item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                throw new InvalidOperationException();
            items.RemoveAt(index);
            owner.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateDelete(item));
            item.Owner = null;
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
