/*
 * A status strip with its own left-to-right layout engine, in which items with a filling
 * ToolStripItemSizeStrategy share the leftover width by weight. Items can be added directly or
 * generated from an ItemsSource via StripHelper.Create, kept in step with IObservableEnumerable
 * change events. As an ILayoutControl it publishes a LayoutSize computed from item preferred sizes
 * and raises LayoutSizeChanged when that changes. Items implementing IToolStripItem get this bar
 * as their Host, which lets them report size changes back through IToolStripItemHost. The font
 * comes from AppearanceProvider unless overridden and stored in the PropertyStore.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Xaml;
using WF = System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    [ToolboxItem(true), ToolboxBitmap(typeof(StatusBar), "Images.StatusBar.bmp")]
    public sealed class StatusBar : WF.StatusStrip, IAddChild<ToolStripItem>, IAddChild, ISupportInitialize, ILayoutControl, IToolStripItemHost, IAppearancable {
        #region LayoutItem struct

        /// <summary>
        /// Snapshot of one item's preferred size (including margin) and size strategy, taken in the
        /// engine's first pass and used to place the item in the second.
        /// </summary>
        private struct LayoutItem {
            private readonly ToolStripItem item;
            private readonly Size size;
            private readonly ToolStripItemSizeStrategy strategy;

            public LayoutItem(ToolStripItem item, Size size, ToolStripItemSizeStrategy strategy) {
                this.item = item;
                this.size = size;
                this.strategy = strategy;
            }

            /// <summary>
            /// Places the item inside its margin at full bar height and returns the full width so
            /// the caller can advance x. Example: size 60 wide with 2+2 margin, Filling with Weight
            /// 2 and fillWidth 30 gives w=120 and bounds at x+2, width 116.
            /// </summary>
            public int Layout(int x, int height, int fillWidth) {
                var w = GetWidth(fillWidth);
                var m = item.Margin;
                StripHelper.SetBounds(item, x + m.Left, m.Top, w - m.Horizontal, height - m.Vertical);
                return w;
            }

            private int GetWidth(int fillWidth) {
                var ret = size.Width;
                if(strategy.Filling) {
                    ret += fillWidth * strategy.Weight;
                }
                return ret;
            }
        }

        #endregion

        #region StatusBarLayoutEngine class

        private sealed class StatusBarLayoutEngine : WF.Layout.LayoutEngine {
            private readonly StatusBar owner;

            public StatusBarLayoutEngine(StatusBar owner) {
                this.owner = owner;
            }

            /// <summary>
            /// Two passes: the first sums preferred widths and filling weights, the second hands
            /// each filling item fillWidth times its weight. Example: bar 400 wide, no padding,
            /// preferred widths 250, weights 1 and 2 give fillWidth 50, so those items grow by 50
            /// and 100. Integer division drops any remainder, and if items overflow fillWidth is
            /// negative and filling items shrink.
            /// </summary>
            public override bool Layout(object container, WF.LayoutEventArgs layoutEventArgs) {
                var items = owner.Items;
                var layoutItems = new System.Collections.Generic.List<LayoutItem>();
                int totalWidth = 0;
                int fillingRate = 0;
                foreach(ToolStripItem item in items) {
                    var size = item.GetPreferredSize(Size.Empty) + item.Margin.Size;
                    var strategy = (item as IToolStripItem)?.SizeStrategy ?? ToolStripItemSizeStrategy.Auto;
                    if(strategy.Filling) {
                        fillingRate += strategy.Weight;
                    }
                    totalWidth += size.Width;
                    layoutItems.Add(new LayoutItem(item, size, strategy));
                }

                int x = 0;
                int height = owner.Height;
                // When no item fills, fillWidth is 0, which also avoids dividing by zero.
                int fillWidth = (fillingRate > 0) ? (owner.Width - owner.Padding.Horizontal - totalWidth) / fillingRate : 0;
                foreach(var item in layoutItems) {
                    // Items are placed left to right starting at x=0, each immediately after the
                    // previous one's full width.
                    x += item.Layout(x, height, fillWidth);
                }

                // False tells the parent that it does not need to lay out again.
                return false;
            }
        }

        #endregion //StatusBarLayoutEngine 

        #region StatusBarRenderer

        private class StatusBarRenderer : WF.ToolStripSystemRenderer {
            public StatusBarRenderer() {
            }
        }

        #endregion //StatusBarRenderer

        /// <summary>
        /// Holds values set explicitly on this bar, currently only the font, so they win over the
        /// appearance provider's defaults.
        /// </summary>
        private readonly PropertyStore store;
        private readonly System.Windows.Forms.Layout.LayoutEngine layoutEngine;
        private object itemsSource;
        private Size layoutSize;
        /// <summary>
        /// Nesting counter; while above zero UpdateLayoutSize does nothing.
        /// </summary>
        private int layoutSizeLocked;

        public StatusBar() {
            // ApplyAppearance runs at the end of this constructor, after the engine and store
            // exist.
            this.layoutEngine = new StatusBarLayoutEngine(this);
            store = new PropertyStore();
            ColumnSpan = RowSpan = 1;
            LayoutRule = LayoutRule.Empty;
            LayoutSizeStrategy = LayoutSizeStrategy.Auto;

            Renderer = new StatusBarRenderer();

            ApplyAppearance();
        }

        public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine {
            // The base constructor runs before this field is assigned and may already ask for the
            // layout engine, so null falls back to the base engine.
            get { return layoutEngine ?? base.LayoutEngine; }
        }

        [DefaultValue(null)]
        public object ItemsSource {
            get { return itemsSource; }
            // Same pattern as SplitButtonItem.ItemsSource: unsubscribe the old collection, swap,
            // subscribe, then rebuild all items.
            set {
                if(itemsSource == value) {
                    return;
                }
                WireItemsSourceEvents(false);
                itemsSource = value;
                WireItemsSourceEvents(true);
                CreateItemsCore();
            }
        }

        protected override void OnFontChanged(EventArgs e) {
            // Records the font under AppearanceKey.Font; ApplyAppearance reads that key back,
            // using the appearance font as fallback, and locks the store around its own Font
            // assignment.
            PropertyStore.OverrideProperty(store, AppearanceKey.Font, Font);
            base.OnFontChanged(e);
            UpdateLayoutSize();
            Invalidate();
        }

        protected override void OnItemAdded(WF.ToolStripItemEventArgs e) {
            var item = e.Item as IToolStripItem;
            if(null != item) {
                // Giving the item this bar as its Host is what routes its size notifications into
                // IToolStripItemHost.NotifyPreferredSizeChanged; the removal path below clears it
                // again.
                item.Host = this;
            }
            base.OnItemAdded(e);
            UpdateLayoutSize();
        }

        protected override void OnItemRemoved(WF.ToolStripItemEventArgs e) {
            var item = e.Item as IToolStripItem;
            if(null != item) {
                item.Host = null;
            }
            base.OnItemRemoved(e);
            UpdateLayoutSize();
        }

        protected override void Dispose(bool disposing) {
            try {
                // Unsubscribing sits in try so base.Dispose always runs.
                WireItemsSourceEvents(false);
            } finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Width is the sum of item preferred widths without their margins; height is the tallest
        /// item or DefaultSize height, whichever is larger; Padding is added to both. Example:
        /// items 50x20 and 80x18, default height 22, padding 2 each way gives 132x24. With no items
        /// the width is just the horizontal padding.
        /// </summary>
        private Size CalculateLayoutSize() {
            var ret = this.DefaultSize;
            var itemSize = Size.Empty;
            var items = Items;
            if(items.Count > 0) {
                itemSize = new Size();
                foreach(ToolStripItem i in items) {
                    var sz = i.GetPreferredSize(Size.Empty);
                    itemSize.Width += sz.Width;
                    itemSize.Height = Math.Max(itemSize.Height, sz.Height);
                }
            }
            return new Size(itemSize.Width, Math.Max(itemSize.Height, ret.Height)) + this.Padding.Size;
        }

        private void WireItemsSourceEvents(bool wire) {
            var enu = itemsSource as IObservableEnumerable;
            if(enu != null) {
                if(wire) {
                    enu.Changed += ObservableChanged;
                } else {
                    enu.Changed -= ObservableChanged;
                }
            }
        }

        private void AddItem(ItemSource item) {
            // Same ownership handling as SplitButtonItem.AddItem, but filtered by
            // StripHelper.StatusBarAcceptable and added to the bar's own Items.
            var newItem = StripHelper.Create(item, StripHelper.StatusBarAcceptable);
            try {
                if(null != newItem) {
                    SuspendLayout();
                    try {
                        Items.Add(newItem);
                    } finally {
                        ResumeLayout();
                    }
                    newItem = null;
                }
            } finally {
                if(null != newItem) {
                    newItem.Dispose();
                }
            }
        }

        /// <summary>
        /// Only the first item whose IItemSourceConsumer.Source matches is removed and disposed;
        /// items added by AddChild are never matched.
        /// </summary>
        private void RemoveItem(ItemSource item) {
            SuspendLayout();
            try {
                var items = Items;
                for(int i = 0, length = items.Count; i < length; i++) {
                    var curr = items[i];
                    var c = curr as IItemSourceConsumer;
                    if((null != c) && (c.Source == item)) {
                        items.RemoveAt(i);
                        curr.Dispose();
                        break;
                    }
                }
            } finally {
                ResumeLayout(true);
            }
        }

        private void CreateItemsCore() {
            SuspendLayout();
            try {
                var items = Items;
                var count = items.Count;
                // Copied to an array before disposing so disposal cannot disturb iteration; all
                // current items are disposed, including ones added by AddChild, before the list is
                // rebuilt from ItemsSource.
                var clone = new ToolStripItem[count];
                items.CopyTo(clone, 0);
                for(int i = 0; i < count; i++) {
                    clone[i].Dispose();
                }
                items.Clear();

                var itemsSource = this.itemsSource as System.Collections.Generic.IEnumerable<ItemSource>;
                if(null != itemsSource) {
                    items.AddRange(itemsSource.Select(i =>
                            StripHelper.Create(i, StripHelper.StatusBarAcceptable)
                        ).Where(i => null != i).ToArray());
                }
            } finally {
                ResumeLayout();
            }
        }

        #region LayoutSize

        private void LockUpdateLayoutSize() {
            layoutSizeLocked++;
        }

        /// <summary>
        /// Unmatched unlocks are ignored. The layout size is recomputed once, only when the
        /// outermost lock is released and the caller asks for it.
        /// </summary>
        private void UnlockUpdateLayoutSize(bool updateLayoutSize) {
            if(layoutSizeLocked > 0) {
                if((--layoutSizeLocked == 0) && updateLayoutSize) {
                    UpdateLayoutSize();
                }
            }
        }

        private void UpdateLayoutSize() {
            if(layoutSizeLocked == 0) {
                // The setter raises LayoutSizeChanged only when the computed size differs from the
                // stored one.
                LayoutSize = CalculateLayoutSize();
            }
        }

        private void OnLayoutSizeChanged(EventArgs e) {
            // The handler is kept in the component's Events list under
            // LayoutEventKeys.LayoutSizeChanged, matching the add and remove accessors of
            // LayoutSizeChanged.
            var h = (EventHandler)Events[LayoutEventKeys.LayoutSizeChanged];
            if(null != h) {
                h(this, e);
            }
        }

        #endregion //LayoutSize 

        private void ApplyAppearance() {
            var appearance = AppearanceProvider.GetAppearance(this);
            var font = store.GetProperty(AppearanceKey.Font, appearance.Font);
            // Locking first keeps the Font assignment, through OnFontChanged, from recomputing
            // LayoutSize; it is recomputed once when the lock is released in finally.
            LockUpdateLayoutSize();
            try {
                store.Lock();
                try {
                    Font = font;
                } finally {
                    store.Unlock();
                }
            } finally {
                UnlockUpdateLayoutSize(true);
            }
        }

        private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e) {
            switch(e.ChangedType) {
                case ObservableEnumerableChangedType.Add:
                    AddItem((ItemSource)e.NewItem);
                    break;
                case ObservableEnumerableChangedType.Move:
                    throw new NotSupportedException("not yet");
                case ObservableEnumerableChangedType.Remove:
                    RemoveItem((ItemSource)e.OldItem);
                    break;
                case ObservableEnumerableChangedType.Reset:
                    CreateItemsCore();
                    break;
            }
        }

        #region IAddChild

        public void AddChild(ToolStripItem child) {
            Items.Add(child);
        }

        /// <summary>
        /// Accepts any ToolStripItem; any other object, including null, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void IAddChild.AddChild(object child) {
            var c = child as WF.ToolStripItem;
            if(c != null) {
                AddChild(c);
                return;
            }
            throw new ArgumentOutOfRangeException();
        }

        #endregion //IAddChild

        #region ISupportInitialize

        /// <summary>
        /// Must be paired with EndInit; ResumeLayout(true) there performs the layout deferred by
        /// this call.
        /// </summary>
        public void BeginInit() {
            SuspendLayout();
        }

        public void EndInit() {
            ResumeLayout(true);
        }

        #endregion //ISupportInitialize

        #region ILayoutControl

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Column { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Row { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ColumnSpan { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int RowSpan { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VerticalAlignment VerticalAlignment { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HorizontalAlignment HorizontalAlignment { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayoutItemType LayoutItemType { get { return LayoutItemType.Group; } }
        /// <summary>
        /// Always reports Visible; assignments are ignored.
        /// </summary>
        Visibility ILayoutControl.Visibility {
            get { return Visibility.Visible; }
            set { /* Do Nothing */ }
        }

        public event EventHandler LayoutSizeChanged {
            add { Events.AddHandler(LayoutEventKeys.LayoutSizeChanged, value); }
            remove { Events.RemoveHandler(LayoutEventKeys.LayoutSizeChanged, value); }
        }

        public Size LayoutSize {
            get { return layoutSize; }
            private set {
                if(layoutSize == value) {
                    return;
                }
                layoutSize = value;
                OnLayoutSizeChanged(EventArgs.Empty);
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayoutRule LayoutRule { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayoutSizeStrategy LayoutSizeStrategy { get; set; }

        /// <summary>
        /// Passes SetBounds only the components that differ. Example: same position but a new width
        /// gives BoundsSpecified.Width alone; identical bounds return without calling SetBounds.
        /// </summary>
        public void UpdateControlBounds(int x, int y, int width, int height) {
            var specified = BoundsSpecified.None;
            var bounds = Bounds;
            if(bounds.X != x) {
                specified |= BoundsSpecified.X;
            }
            if(bounds.Y != y) {
                specified |= BoundsSpecified.Y;
            }
            if(bounds.Width != width) {
                specified |= BoundsSpecified.Width;
            }
            if(bounds.Height != height) {
                specified |= BoundsSpecified.Height;
            }
            if(specified == BoundsSpecified.None) {
                return;
            }
            this.SetBounds(x, y, width, height, specified);
        }

        #endregion //ILayoutControl

        #region IToolStripItemHost

        /// <summary>
        /// Reached through an item's Host after one of its size-affecting properties changes.
        /// LayoutSize is recomputed first, which may raise LayoutSizeChanged, and then the bar lays
        /// out its own items.
        /// </summary>
        void IToolStripItemHost.NotifyPreferredSizeChanged() {
            UpdateLayoutSize();
            PerformLayout();
        }

        void IToolStripItemHost.PerformLayout() {
            PerformLayout();
        }

        #endregion //IToolStripItemHost

        #region IAppearancable

        void IAppearancable.Apply() {
            ApplyAppearance();
        }

        #endregion //IAppearancable
    }
}
