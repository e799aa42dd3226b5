/*
 * Defines the shared base of folders and contacts. It holds a name and a comment whose setters
 * notify the owning folder only on a real change, plus the link to that owner and conversion to
 * and from node data. A comment change also raises CommentChanged, whose handlers are stored in
 * the Entity handler list under CommentChangedKey.
 */
using Norsavex.ComponentModel;
using System;
using System.Windows.Forms;

namespace Norsavex.RCI
{
    class Node : Entity
    {
        private static readonly EventKey CommentChangedKey = new("CommentChanged");

        private string name;

        private string comment;

        protected Node()
        {
        }

        /// <summary>
        /// Set by NodeCollection when the node is added to or removed from a folder. It is null for
        /// the root and for detached nodes.
        /// </summary>
        public Folder Owner { get; internal set; }

        public bool IsRoot
        {
            get { return Owner is null; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // Uses a culture-aware comparison, so setting the same name again sends no notice.
                if (!string.Equals(name, value, StringComparison.CurrentCulture))
                {
                    name = value;
                    Owner?.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateModify(this, null));
                }
            }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                if (!string.Equals(comment, value, StringComparison.CurrentCulture))
                {
                    comment = value;
                    Owner?.OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs.CreateModify(this, null));
                    Invoke(CommentChangedKey, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Throws for a root or detached node. Otherwise the node is detached through its owner's
        /// collection, which raises the delete notice.
        /// </summary>
        public void Delete()
        {
            if (Owner is null)
                throw new InvalidOperationException();
            Owner.Items.Remove(this);
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual NodeData ToNodeData()
        {
            return new()
            {
                Name = Name,
                Comment = Comment
            };
        }

        /// <summary>
        /// Goes through the property setters, so a node that is already in a folder reports each
        /// changed value.
        /// </summary>
        public virtual void LoadData(NodeData data)
        {
            Name = data.Name;
            Comment = data.Comment;
        }

        public event EventHandler CommentChanged
        {
            add { AddHandler(CommentChangedKey, value); }
            remove { RemoveHandler(CommentChangedKey, value); }
        }
    }
}
