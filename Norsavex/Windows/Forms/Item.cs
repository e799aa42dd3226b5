namespace Norsavex.Windows.Forms
{
    using System;
    using System.Drawing;

    /// <summary>
    /// An element of a layout tree. Measure works out the size the item needs (LayoutSize) and
    /// passes the news up to the parent, or to the owner at the root; Arrange places the item in
    /// the bounds its parent gives it.
    /// </summary>
    public abstract class Item : IItem
    {
        private IItem parent;
        private LayoutSizeStrategy layoutSizeStrategy;
        private Visibility visibility;

        protected Item()
        {
            this.layoutSizeStrategy = LayoutSizeStrategy.Auto;
            this.visibility = Visibility.Visible;
            this.ColumnSpan = 1;
            this.RowSpan = 1;
        }

        /// <summary>
        /// The owner of the tree the item belongs to; null while the item is not in one.
        /// </summary>
        public virtual ILayoutOwner Owner { get { return this.parent == null ? null : this.parent.Owner; } }

        public IItem Parent
        {
            get { return this.parent; }
            set
            {
                if (this.parent == value) return;
                OnParentChanging();
                this.parent = value;
                OnParentChanged();
            }
        }

        public abstract LayoutItemType LayoutItemType { get; }

        public Size LayoutSize { get; private set; }

        /// <summary>
        /// Null stands for Auto, so the getter never returns null.
        /// </summary>
        public LayoutSizeStrategy LayoutSizeStrategy
        {
            get { return this.layoutSizeStrategy; }
            set { this.layoutSizeStrategy = value ?? LayoutSizeStrategy.Auto; }
        }

        /// <summary>
        /// Spacing placed before the item; null uses the rule RulesStorage gives for the pair of
        /// item kinds.
        /// </summary>
        public LayoutRule LayoutRule { get; set; }

        public int Column { get; set; }

        public int Row { get; set; }

        public int ColumnSpan { get; set; }

        public int RowSpan { get; set; }

        /// <summary>
        /// A collapsed item takes no room and is not arranged.
        /// </summary>
        public Visibility Visibility
        {
            get { return this.visibility; }
            set
            {
                if (this.visibility == value) return;
                this.visibility = value;
                OnVisibilityChanged(EventArgs.Empty);
                Measure();
            }
        }

        /// <summary>
        /// Measures the item, then has the parent measure again, or tells the owner the new size
        /// when the item is the root.
        /// </summary>
        public void Measure()
        {
            MeasureCore();
            IItem p = this.parent;
            if (p != null)
            {
                p.Measure();
                return;
            }
            ILayoutOwner owner = Owner;
            if (owner != null)
            {
                owner.UpdateLayoutSize(this.LayoutSize);
            }
        }

        public void Arrange(Rectangle arrangeBounds)
        {
            if (this.visibility == Visibility.Collapsed) return;
            ArrangeCore(arrangeBounds);
        }

        protected virtual void MeasureCore()
        {
            this.LayoutSize = this.visibility == Visibility.Collapsed ? Size.Empty : CalculateLayoutSize();
        }

        protected abstract Size CalculateLayoutSize();

        protected abstract void ArrangeCore(Rectangle arrangeBounds);

        protected virtual void OnVisibilityChanged(EventArgs e)
        {
        }

        internal virtual void OnParentChanging()
        {
        }

        internal virtual void OnParentChanged()
        {
        }
    }
}
