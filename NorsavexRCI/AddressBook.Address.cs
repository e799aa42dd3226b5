/*
 * Exposes the address book's folder tree to a hierarchical view as a synchronous, eagerly loaded
 * source. Children come straight from the folders' item collections. A change notice passed up the
 * owner chain ends at this root's OnChanged, which raises Changed for listeners. Lookups by id
 * search the whole tree recursively, and saving writes the root's node data to the fixed file.
 */
using Newtonsoft.Json;
using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norsavex.RCI
{
    partial class AddressBook : Folder, IHierarchicalSource
    {
        /// <summary>
        /// Cached book, created on first read of Instance from the saved file.
        /// </summary>
        private static AddressBook instance;

        private EventHandler<HierarchicalSourceChangedEventArgs> changed;

        /// <summary>
        /// Private, so a book is only built by FromFile and reached through Instance.
        /// </summary>
        private AddressBook()
        {
        }

        public bool LazyLoad
        {
            get { return false; }
        }

        public bool AutoExpand
        {
            get { return true; }
        }

        public bool CanHasChildrenQuery
        {
            get { return false; }
        }

        public event EventHandler<HierarchicalSourceChangedEventArgs> Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        /// <summary>
        /// A null parent stands for the root, so the book's own top-level items are returned. A
        /// folder yields its items, and a contact or any other object yields an empty array.
        /// </summary>
        public object[] GetChildren(object parent)
        {
            return parent == null ? ((IEnumerable<Node>)Items).ToArray() :
                parent is Folder folder ? folder.Items.ToArray() : Array.Empty<Node>();
        }

        public void GetChildrenAsync(object parent, OperationCompletedHandler<object[]> completed, object userData)
        {
            throw new NotSupportedException();
        }

        public bool HasChildren(object parent)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Climbs Owner links from node until it reaches this book or an ownerless node, joining
        /// each visited node onto the path so far with +. Returns null when node is the book itself
        /// or is not a Node.
        /// </summary>
        public Node<object> GetPath(object node)
        {
            var target = node as Node;
            Node<object> path = null;
            while (target is not null && !Equals(target, this))
            {
                path = new Node<object>(target) + path;
                target = target.Owner;
            }
            return path;
        }

        public bool ShouldGetChildrenAsync(object parent)
        {
            return false;
        }

        /// <summary>
        /// Folders pass change notices upward, and at the root they end here and become the Changed
        /// event.
        /// </summary>
        internal override void OnChanged(HierarchicalSourceChangedEventArgs e)
        {
            changed?.Invoke(this, e);
        }

        /// <summary>
        /// Returns the first contact with the id in depth-first order, or null if there is none.
        /// </summary>
        public Contact Find(int id)
        {
            return FindImpl(Items, id).FirstOrDefault();
        }

        public IEnumerable<Contact> FindAll(int id)
        {
            return FindImpl(Items, id);
        }

        private void SaveCore()
        {
            ToNodeData().Save(FileName);
        }
    }
}
