namespace Norsavex.Windows.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Norsavex.Xaml;

    /// <summary>
    /// An item that lays out child items inside its padding. Layout markup nests groups and
    /// controls through IAddChild; a control is wrapped in a ControlItem.
    /// </summary>
    public abstract class ItemGroup : Item, IFindChildService, IAddChild<Item>, IAddChild<ILayoutControl>, IAddChild
    {
        private readonly ILayoutOwner owner;
        private Padding padding;

        /// <summary>
        /// A group made with an owner is the root of that owner's tree; one made without gets its
        /// owner through its parent.
        /// </summary>
        protected ItemGroup(ILayoutOwner owner, Padding? padding)
        {
            this.owner = owner;
            this.padding = padding ?? Padding.Empty;
        }

        public override ILayoutOwner Owner { get { return this.owner ?? base.Owner; } }

        public sealed override LayoutItemType LayoutItemType { get { return LayoutItemType.Group; } }

        [TypeConverter(typeof(PaddingConverter))]
        public Padding Padding
        {
            get { return this.padding; }
            set
            {
                if (this.padding == value) return;
                this.padding = value;
                Measure();
            }
        }

        protected IEnumerable<Item> Children
        {
            get
            {
                using (IEnumerator<Item> e = GetEnumeratorCore())
                {
                    while (e.MoveNext())
                    {
                        yield return e.Current;
                    }
                }
            }
        }

        public abstract void Add(Item child);

        public void Add(ILayoutControl control)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            Add(new ControlItem(control));
        }

        public abstract Item AddAfter(Item item, Item refItem);

        public abstract void Remove(Item item);

        public abstract void Clear();

        public object FindChild(string name)
        {
            foreach (Item child in Children)
            {
                var service = child as IFindChildService;
                object found = service == null ? null : service.FindChild(name);
                if (found != null) return found;
            }
            return null;
        }

        protected abstract IEnumerator<Item> GetEnumeratorCore();

        protected abstract void ArrangeInternal(Rectangle arrangeBounds);

        protected abstract Size CalculateLayoutSizeCore();

        protected sealed override Size CalculateLayoutSize()
        {
            return CalculateLayoutSizeCore() + this.padding.Size;
        }

        protected sealed override void ArrangeCore(Rectangle arrangeBounds)
        {
            Padding p = this.padding;
            ArrangeInternal(new Rectangle(arrangeBounds.X + p.Left, arrangeBounds.Y + p.Top, arrangeBounds.Width - p.Horizontal, arrangeBounds.Height - p.Vertical));
        }

        /// <summary>
        /// A group is filled before it joins a tree, so a change of its parent changes the owner of
        /// every item below it too.
        /// </summary>
        internal override void OnParentChanging()
        {
            foreach (Item child in Children)
            {
                child.OnParentChanging();
            }
        }

        internal override void OnParentChanged()
        {
            foreach (Item child in Children)
            {
                child.OnParentChanged();
            }
        }

        void IAddChild<Item>.AddChild(Item child)
        {
            Add(child);
        }

        void IAddChild<ILayoutControl>.AddChild(ILayoutControl child)
        {
            Add(child);
        }

        /// <summary>
        /// Accepts an Item or an ILayoutControl; an Item is taken first when an object is both.
        /// </summary>
        void IAddChild.AddChild(object child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            var item = child as Item;
            if (item != null)
            {
                Add(item);
                return;
            }
            var control = child as ILayoutControl;
            if (control == null) throw new ArgumentOutOfRangeException(nameof(child));
            Add(control);
        }
    }
}
