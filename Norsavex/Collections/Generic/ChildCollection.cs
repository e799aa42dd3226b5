/*
 * Keeps each child's Parent in step with membership in the collection: inserted or replacing
 * children get the owning parent, while removed, replaced or cleared ones get default(TParent).
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Norsavex.Collections.Generic {
    public class ChildCollection<TChild, TParent> : Collection<TChild>
        where TChild : IChild<TParent> {
        private readonly TParent parent;

        public ChildCollection(TParent parent) {
            this.parent = parent;
        }

        protected override void InsertItem(int index, TChild item) {
            base.InsertItem(index, item);
            item.Parent = this.parent;
        }

        protected override void RemoveItem(int index) {
            // Captured before removal, since the index no longer reaches it afterwards.
            TChild item = base[index];
            base.RemoveItem(index);
            item.Parent = default(TParent);
        }

        protected override void SetItem(int index, TChild item) {
            TChild old = base[index];
            base.SetItem(index, item);
            old.Parent = default(TParent);
            item.Parent = this.parent;
        }

        protected override void ClearItems() {
            // Snapshot taken first because ClearItems empties the list, leaving no other way to
            // reach the children to detach.
            TChild[] items = this.ToArray();
            base.ClearItems();
            items.ForEach(o => o.Parent = default(TParent));
        }
    }
}
