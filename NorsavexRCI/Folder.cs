/*
 * Represents a container node whose children live in a NodeCollection it owns. Change notices
 * bubble up from it through its owners, and it saves and restores its whole subtree recursively
 * through node data.
 */
using System.Linq;

namespace Norsavex.RCI
{
    class Folder : Node
    {
        public Folder()
        {
            Items = new NodeCollection(this);
        }

        public NodeCollection Items { get; }

        internal virtual void OnChanged(Windows.Forms.HierarchicalSourceChangedEventArgs e)
        {
            Owner?.OnChanged(e);
        }

        public override NodeData ToNodeData()
        {
            var result = base.ToNodeData();
            result.Items = Items.Select(i => i.ToNodeData()).ToArray();
            return result;
        }

        public override void LoadData(NodeData data)
        {
            base.LoadData(data);
            if (data.Items != null)
                data.Items.ForEach(i =>
                {
                    // An entry without an Id is taken to be a folder, so having an id is what
                    // marks a contact.
                    Node child = i.Id is null ? new Folder() : new Contact();
                    child.LoadData(i);
                    // The child is added only after loading, so its Name and Comment setters run
                    // while it has no owner and send no notices.
                    Items.Add(child);
                });
        }
    }
}
