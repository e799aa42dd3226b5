/*
 * Provides a ToolStrip-based toolbar with its own layout engine, its own renderer and optional
 * items built from an ItemsSource. A layout pass gives each item its preferred width plus margin,
 * shares the leftover width among items whose size strategy fills (by weight), and moves AsNeeded
 * items into the overflow drop-down from the end while the row is too wide; SetDisplayedItems then
 * reads those decisions back. LayoutSize is the width of items that cannot overflow, plus grip,
 * overflow button and padding. It is reported as the preferred size and announced through
 * LayoutSizeChanged, and a lock counter holds recalculation back while the appearance font is
 * applied. Items for ItemsSource entries come from creators registered per ItemSource type in
 * static dictionaries, and observable sources are tracked through their Changed event.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;
using Norsavex.Xaml;

#endregion

namespace Norsavex.Windows.Forms {

    /// <summary>
    /// Each added item gets the toolbar's Font, and items implementing IToolStripItem get this
    /// toolbar as their Host, so they can report preferred-size changes back through
    /// IToolStripItemHost.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(ToolBar), @"Images.ToolBar.bmp")]
    public class ToolBar : ToolStrip, IAddChild<ToolStripItem>, IAddChild, ISupportInitialize, ILayoutControl, IToolStripItemHost, IAppearancable {

        #region Constructor

        /// <summary>
        /// The base ToolStrip constructor runs before this body, so any override it reaches sees
        /// layoutEngine and store still null; SetDisplayedItems checks layoutEngine for that
        /// reason.
        /// </summary>
        public ToolBar() {
            layoutEngine = new ToolBarLayoutEngine(this);
            store = new PropertyStore();
            // Spans start at 1 rather than the int default of 0.
            ColumnSpan = 1;
            RowSpan = 1;
            LayoutRule = LayoutRule.Empty;
            LayoutSizeStrategy = LayoutSizeStrategy.Auto;
            // Rescales the inherited ImageScalingSize from GraphicsResolution.Screen to
            // DefaultResolution; DefaultLayoutSize builds the minimum toolbar height from this
            // value.
            ImageScalingSize = GraphicsResolution.Convert(ImageScalingSize, GraphicsResolution.Screen, GraphicsResolution.DefaultResolution);
            // Must follow the creation of store, which ApplyAppearance reads; its lock/unlock pair
            // produces one LayoutSize calculation here.
            ApplyAppearance();
            Renderer = new ToolBarRenderer();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Which items count as fixed width, and whether overflow-button space is reserved, both
        /// depend on this flag, so a real change recomputes LayoutSize.
        /// </summary>
        [DefaultValue(true)]
        public bool CanOverflow {
            get { return base.CanOverflow; }
            set {
                if (CanOverflow == value) {
                    return;
                }
                base.CanOverflow = value;
                UpdateLayoutSize();
            }
        }

        /// <summary>
        /// The grid and alignment properties below are plain storage for ILayoutControl; nothing in
        /// the toolbar reads them.
        /// </summary>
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
		public LayoutItemType LayoutItemType {
            // A toolbar always reports itself as a group layout item.
            get { return LayoutItemType.Group; }
        }

        /// <summary>
        /// Always Visible; assignments are ignored.
        /// </summary>
        Visibility ILayoutControl.Visibility {
            get { return Visibility.Visible; }
            set { }
        }

		/// <summary>
		/// Set only through UpdateLayoutSize; LayoutSizeChanged is raised only when the new size
		/// differs from the stored one.
		/// </summary>
		public Size LayoutSize {
            get { return layoutSize; }
            private set {
                if (layoutSize == value) {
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

        public bool HasKeyboardInput {
            get { return StripHelper.GetHasKeyboardInput(this); }
        }

        /// <summary>
        /// Base ToolStrip layout requests reach the private ToolBarLayoutEngine through
        /// LayoutEngine.Get.
        /// </summary>
        public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine {
            get { return Norsavex.Windows.Forms.LayoutEngine.Get(layoutEngine); }
        }

        /// <summary>
        /// Setting the same reference again does nothing. Any other value, including null, rebuilds
        /// the item list through CreateItemsCore, which disposes every current item, including ones
        /// added by hand.
        /// </summary>
        [DefaultValue((string)null)]
        public object ItemsSource {
            get { return itemsSource; }
            set {
                if (itemsSource == value) {
                    return;
                }
                // Unhooks from the old source before the field changes, so the old source keeps no
                // handler pointing at this toolbar.
                WireItemsSourceEvents(false);
                itemsSource = value;
                WireItemsSourceEvents(true);
                CreateItemsCore();
            }
        }

        /// <summary>
        /// Created on first use at the ceiling of the font's point size plus one, e.g. 8.25pt gives
        /// a 10pt symbol font. It is cached until DestroySymbolFont runs in ApplyAppearance or
        /// Dispose.
        /// </summary>
        internal Font SymbolFont {
            get { return symbolFont ?? (symbolFont = Awesome.CreateFont((float)(Math.Ceiling(Font.SizeInPoints) + 1.0D), FontStyle.Regular)); }
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Only the height is used, by CalculateLayoutSize: image scaling height plus 7, so a 16x16
        /// scaling size gives a minimum height of 23.
        /// </summary>
        private Size DefaultLayoutSize {
            get {
                Size layoutSize = ImageScalingSize;
                layoutSize.Height += 7;
                return layoutSize;
            }
        }

        #endregion

        #region Public Methods

        public bool ProcessShortcut(Keys keyData) {
            return StripHelper.ProcessShortcut(Items, keyData);
        }

        /// <summary>
        /// Builds a BoundsSpecified mask of only the parts that differ from the current bounds. If
        /// x, y and height match and only width differs, SetBounds receives Width alone; if nothing
        /// differs, SetBounds is not called at all.
        /// </summary>
        public void UpdateControlBounds(int x, int y, int width, int height) {
            BoundsSpecified specified = BoundsSpecified.None;
            Rectangle bounds = Bounds;
            if (bounds.X != x) {
                specified |= BoundsSpecified.X;
            }
            if (bounds.Y != y) {
                specified |= BoundsSpecified.Y;
            }
            if (bounds.Width != width) {
                specified |= BoundsSpecified.Width;
            }
            if (bounds.Height != height) {
                specified |= BoundsSpecified.Height;
            }
            if (specified == BoundsSpecified.None) {
                return;
            }
            SetBounds(x, y, width, height, specified);
        }

        #endregion

        #region Protect Methods

        /// <summary>
        /// Records the font as an override in the store, so ApplyAppearance later prefers it over
        /// the appearance font; the size is then recomputed from the new metrics.
        /// </summary>
        protected override void OnFontChanged(EventArgs e) {
            PropertyStore.OverrideProperty(store, AppearanceKey.Font, Font);
            base.OnFontChanged(e);
            UpdateLayoutSize();
            Invalidate();
        }

        /// <summary>
        /// Ignores proposedSize and always returns the cached LayoutSize, so the preferred size
        /// changes only when UpdateLayoutSize recomputes it.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize) {
            return LayoutSize;
        }

        /// <summary>
        /// The font is copied once, when the item is added. LayoutSize is recomputed because the
        /// new item's width may add to the fixed width.
        /// </summary>
        protected override void OnItemAdded(ToolStripItemEventArgs e) {
            IToolStripItem item = e.Item as IToolStripItem;
            if (item != null) {
                item.Host = this;
            }
            e.Item.Font = Font;
            base.OnItemAdded(e);
            UpdateLayoutSize();
        }

        /// <summary>
        /// Clears the back-reference set in OnItemAdded before the size is recomputed without the
        /// item.
        /// </summary>
        protected override void OnItemRemoved(ToolStripItemEventArgs e) {
            IToolStripItem item = e.Item as IToolStripItem;
            if (item != null) {
                item.Host = null;
            }
            base.OnItemRemoved(e);
            UpdateLayoutSize();
        }

        /// <summary>
        /// The symbol font and the source subscription are released only on an explicit dispose,
        /// and base.Dispose runs even if that cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    DestroySymbolFont();
                    WireItemsSourceEvents(false);
                }
            } finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Rebuilds both visible collections from the layout engine's last pass instead of deciding
        /// overflow here. The grip comes first, then the items in order, then the overflow button
        /// if anything overflowed.
        /// </summary>
        protected override void SetDisplayedItems() {
            ToolStripItemCollection displayedItems = DisplayedItems;
            ToolStripItemCollection overflowItems = StripHelper.GetOverflowItems(this);
            Size largestItemSize = Size.Empty;

            displayedItems.Clear();
            overflowItems.Clear();
            if (GripStyle == ToolStripGripStyle.Visible) {
                displayedItems.Add(StripHelper.GripInternal(this));
            }

            bool hasOverflow = false;
            ToolStripOverflowButton overflowButton = OverflowButton;
            ToolStripDropDown dropDown = overflowButton.DropDown;
            if (layoutEngine != null) {
                foreach (LayoutItem layoutItem in layoutEngine.LayoutItems) {
                    ToolStripItem item = layoutItem.Item;
                    // Overflowed separators go into neither collection, so they are shown neither
                    // on the bar nor in the drop-down.
                    if (layoutItem.IsOverflow) {
                        if (item is ToolStripSeparator) {
                            continue;
                        }
                        hasOverflow = true;
                        overflowItems.Add(item);
                        // Moves the item under the overflow drop-down; a displayed item is moved
                        // back under the toolbar in the else branch, so an item can travel either
                        // way between passes.
                        StripHelper.SetParentInternal(item, dropDown);
                    } else {
                        // Only displayed items count toward the largest item size passed to
                        // SetLargestItemSize.
                        largestItemSize = StripHelper.UnionSizes(largestItemSize, item.Bounds);
                        displayedItems.Add(item);
                        StripHelper.SetParentInternal(item, this);
                    }
                }
            }

            // The overflow button is added after all items and only when at least one
            // non-separator overflowed; the drop-down is then laid out again for its new contents.
            if (hasOverflow) {
                displayedItems.Add(overflowButton);
                dropDown.PerformLayout();
            }
            StripHelper.SetLargestItemSize(this, largestItemSize);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only a source implementing IObservableEnumerable is hooked up; for any other source,
        /// both wiring and unwiring do nothing.
        /// </summary>
        private void WireItemsSourceEvents(bool wire) {
            IObservableEnumerable observableEnumerable = itemsSource as IObservableEnumerable;
            if (observableEnumerable != null) {
                if (wire) {
                    observableEnumerable.Changed += ObservableChanged;
                } else {
                    observableEnumerable.Changed -= ObservableChanged;
                }
            }
        }

        /// <summary>
        /// Ownership passes to Items only after Add succeeds, when the local is set to null. If Add
        /// throws, the finally block disposes the created item. A null result from Create adds
        /// nothing.
        /// </summary>
        private void AddItem(ItemSource item) {
            ToolStripItem toolStripItem = StripHelper.Create(item, StripHelper.ToolBarAcceptable);
            try {
                if (toolStripItem != null) {
                    SuspendLayout();
                    try {
                        Items.Add(toolStripItem);
                    } finally {
                        ResumeLayout();
                    }
                    toolStripItem = null;
                }
            } finally {
                if (toolStripItem != null) {
                    toolStripItem.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes and disposes only the first item whose IItemSourceConsumer.Source compares equal
        /// with ==. ResumeLayout(true) forces a layout even when no item matched.
        /// </summary>
        private void RemoveItem(ItemSource item) {
            SuspendLayout();
            try {
                ToolStripItemCollection items = Items;
                for (int i = 0, count = items.Count; i < count; i++) {
                    ToolStripItem toolStripItem = items[i];
                    IItemSourceConsumer consumer = toolStripItem as IItemSourceConsumer;
                    if (consumer != null && consumer.Source == item) {
                        items.RemoveAt(i);
                        toolStripItem.Dispose();
                        return;
                    }
                }
            } finally {
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// Takes a snapshot of Items before disposing, so the loop does not depend on any change
        /// Dispose makes to the collection. Items.Clear then empties whatever remains.
        /// </summary>
        private void CreateItemsCore() {
            SuspendLayout();
            try {
                ToolStripItemCollection items = Items;
                int count = items.Count;
                ToolStripItem[] existingItems = new ToolStripItem[count];
                items.CopyTo(existingItems, 0);
                for (int i = 0; i < count; i++) {
                    existingItems[i].Dispose();
                }
                items.Clear();
                // A source that is not an IEnumerable<ItemSource> leaves the toolbar empty. All
                // items are created first and then added in one AddRange; entries without a
                // creator yield null and are dropped, so three sources with one unregistered type
                // give two items.
                IEnumerable<ItemSource> newItems = itemsSource as IEnumerable<ItemSource>;
                if (newItems != null) {
                    ToolStripItem[] addedItems = (from i in newItems
                            select StripHelper.Create(i, StripHelper.ToolBarAcceptable)).ToArray();
                    items.AddRange((from i in addedItems
                            where i != null
                            select i).ToArray());
                }
            } finally {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Width counts only items that can never overflow: every item when CanOverflow is false,
        /// otherwise only those with Overflow == Never. Height is the tallest item plus its
        /// vertical margin, at least DefaultLayoutSize.Height. For example, with CanOverflow on, no
        /// grip and zero padding, a Never item 40 wide with margin 2 and an AsNeeded item 60 wide
        /// give 42 + 16 = 58; item heights of 22 + 2 against a default of 23 give a height of 24.
        /// </summary>
        private Size CalculateLayoutSize() {
            Size layoutItemSize = DefaultLayoutSize;
            Size fixedItemsSize = Size.Empty;
            int count = Items.Count;
            ToolStripItem[] items = new ToolStripItem[count];
            bool overflowable = CanOverflow;
            Items.CopyTo(items, 0);
            if (count > 0) {
                fixedItemsSize = new Size();
                foreach (ToolStripItem item in items) {
                    Size itemPreferredSize = item.GetPreferredSize(Size.Empty);
                    Padding itemMargin = item.Margin;
                    fixedItemsSize.Height = Math.Max(fixedItemsSize.Height, itemPreferredSize.Height + itemMargin.Vertical);
                    if (!overflowable || item.Overflow == ToolStripItemOverflow.Never) {
                        fixedItemsSize.Width += itemPreferredSize.Width + itemMargin.Horizontal;
                    }
                }
            } else {
                // With no items, no overflow-button width is reserved even when CanOverflow is
                // true.
                overflowable = false;
            }
            if (GripStyle == ToolStripGripStyle.Visible) {
                fixedItemsSize.Width += StripHelper.GripThickness + GripMargin.Horizontal;
            }
            if (overflowable) {
                // Shares the 16-pixel constant with the layout engine, so the preferred width and
                // the actual layout reserve the same space.
                fixedItemsSize.Width += ToolBarLayoutEngine.OverflowSize;
            }
            return new Size(fixedItemsSize.Width, Math.Max(fixedItemsSize.Height, layoutItemSize.Height)) + Padding.Size;
        }

        /// <summary>
        /// A nesting counter: UpdateLayoutSize does nothing while it is above zero.
        /// </summary>
        private void LockUpdateLayoutSize() {
            layoutSizeLocked++;
        }

        /// <summary>
        /// An unlock at zero is ignored. The size is recomputed only when the counter drops to zero
        /// and the caller asks for it, so nested locks give one recalculation at the outermost
        /// unlock.
        /// </summary>
        private void UnlockUpdateLayoutSize(bool updateLayoutSize) {
            if (layoutSizeLocked > 0 && --layoutSizeLocked == 0 && updateLayoutSize) {
                UpdateLayoutSize();
            }
        }

        private void UpdateLayoutSize() {
            if (layoutSizeLocked == 0) {
                LayoutSize = CalculateLayoutSize();
            }
        }

        /// <summary>
        /// Handlers live in the Component.Events list under LayoutEventKeys.LayoutSizeChanged,
        /// matching the event accessors below.
        /// </summary>
        private void OnLayoutSizeChanged(EventArgs e) {
            ((EventHandler)Events[LayoutEventKeys.LayoutSizeChanged])?.Invoke(this, e);
        }

        /// <summary>
        /// Uses the font stored by OnFontChanged if there is one, else the appearance's font. The
        /// layout-size lock turns the font change into a single recalculation at the end.
        /// </summary>
        private void ApplyAppearance() {
            Appearance appearance = AppearanceProvider.GetAppearance(this);
            Font font = store.GetProperty(AppearanceKey.Font, appearance.Font);
            LockUpdateLayoutSize();
            try {
                // The store is locked only around this toolbar's own font assignment, which also
                // triggers OnFontChanged.
                store.Lock();
                try {
                    // Drops the cached symbol font so the next SymbolFont read sizes it from the
                    // newly assigned font.
                    DestroySymbolFont();
                    StripHelper.AssignFont(this, font);
                } finally {
                    store.Unlock();
                }
            } finally {
                UnlockUpdateLayoutSize(true);
            }
        }

        /// <summary>
        /// Clears the field before disposing the old font; a using statement over a null reference
        /// does nothing, so calling this with no cached font is harmless.
        /// </summary>
        private void DestroySymbolFont() {
            using (symbolFont) {
                symbolFont = null;
            }
        }

        /// <summary>
        /// Called by hosted items when their preferred size changes: the cached LayoutSize is
        /// refreshed first, then a layout pass runs with it.
        /// </summary>
        void IToolStripItemHost.NotifyPreferredSizeChanged() {
            UpdateLayoutSize();
            PerformLayout();
        }

        void IToolStripItemHost.PerformLayout() {
            PerformLayout();
        }

        void IAppearancable.Apply() {
            ApplyAppearance();
        }
        #endregion

        #region Events
        /// <summary>
        /// Keeps Items in step with an observable ItemsSource. Additions and removals are handled
        /// per item, CollectionInitialized rebuilds everything from the source, and CollectionReset
        /// leaves the items as they are.
        /// </summary>
        private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e) {
            switch (e.ChangedType) {
                case ObservableEnumerableChangedType.ItemAdded:
                    AddItem((ItemSource)e.NewItem);
                    break;
                case ObservableEnumerableChangedType.ItemChanged:
                    throw new NotSupportedException("not yet");
                case ObservableEnumerableChangedType.ItemRemoved:
                    RemoveItem((ItemSource)e.OldItem);
                    break;
                case ObservableEnumerableChangedType.CollectionReset:
                    break;
                case ObservableEnumerableChangedType.CollectionInitialized:
                    CreateItemsCore();
                    break;
            }
        }

        public event EventHandler LayoutSizeChanged {
            add { Events.AddHandler(LayoutEventKeys.LayoutSizeChanged, value); }
            remove { Events.RemoveHandler(LayoutEventKeys.LayoutSizeChanged, value); }
        }
        #endregion

        #region IAddChild members
        /// <summary>
        /// Goes through Items.Add, so the host, font and layout-size handling of OnItemAdded
        /// applies.
        /// </summary>
        public void AddChild(ToolStripItem child) {
            Items.Add(child);
        }

        /// <summary>
        /// Anything that is not a ToolStripItem, including null, raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        void IAddChild.AddChild(object child) {
            ToolStripItem child0 = child as ToolStripItem;
            if (child0 != null) {
                AddChild(child0);
                return;
            }
            throw new ArgumentOutOfRangeException();
        }
        #endregion

        #region ISupportInitialize members
        /// <summary>
        /// Maps onto SuspendLayout and ResumeLayout(true), so calls must come in matching pairs;
        /// EndInit forces a layout pass.
        /// </summary>
        public void BeginInit() {
            SuspendLayout();
        }

        public void EndInit() {
            ResumeLayout(true);
        }
        #endregion

        #region Static Members

        /// <summary>
        /// sourceType must be ItemSource or derive from it, and creator must not be null; itemType
        /// is stored unchecked. Dictionary.Add throws on a repeated sourceType; Creators.Add fails
        /// first, so neither dictionary changes.
        /// </summary>
        public static void RegisterToolBarSource(Type sourceType, Type itemType, Func<ItemSource, ToolStripItem> creator) {
            if (typeof(ItemSource).IsAssignableFrom(sourceType)) {
                if (creator == null) {
                    throw new ArgumentNullException("creator");
                }
                Creators.Add(sourceType, creator);
                Types.Add(sourceType, itemType);
                return;
            }
            throw new ArgumentException("type");
        }

        internal static bool TryGetItemTypeFor(Type sourceType, out Type itemType) {
            return Types.TryGetValue(sourceType, out itemType);
        }

        /// <summary>
        /// Looks up the exact runtime type, so a subclass of a registered source type gets null
        /// unless it was registered itself.
        /// </summary>
        internal static ToolStripItem CreateItemFor(ItemSource source) {
            Type sourceType = source.GetType();
            Func<ItemSource, ToolStripItem> creator;
            return !Creators.TryGetValue(sourceType, out creator) ? null : creator(source);
        }

        #endregion

        #region Fields

        private readonly ToolBarLayoutEngine layoutEngine;
        private readonly PropertyStore store;
        private Size layoutSize;
        private object itemsSource;
        /// <summary>
        /// Nesting depth of LockUpdateLayoutSize calls; zero means LayoutSize may be recomputed.
        /// </summary>
        private int layoutSizeLocked;
        private Font symbolFont;

        /// <summary>
        /// Static and shared by every ToolBar instance, filled only through RegisterToolBarSource.
        /// </summary>
        private static readonly IDictionary<Type, Func<ItemSource, ToolStripItem>> Creators
            = new Dictionary<Type, Func<ItemSource, ToolStripItem>>(8);
        private static readonly IDictionary<Type, Type> Types
            = new Dictionary<Type, Type>(8);
        #endregion

        #region Inner class

        /// <summary>
        /// One entry per item, rebuilt on each layout pass. It holds the measured size including
        /// margin; IsOverflow starts true for Overflow == Always and the engine may set it for
        /// AsNeeded items.
        /// </summary>
        private class LayoutItem {
            #region Fields

            private readonly ToolStripItem item;
            private readonly Size size;

            #endregion

            #region Constructor

            public LayoutItem(ToolStripItem item, Size size, ToolStripItemSizeStrategy strategy) {
                this.item = item;
                this.size = size;
                Strategy = strategy;
                IsOverflow = item.Overflow == ToolStripItemOverflow.Always;
            }

            #endregion

            #region Public Properties

            public bool IsOverflow { get; set; }
            public ToolStripItemSizeStrategy Strategy { get; private set; }
            /// <summary>
            /// Includes the item's margin, because the engine passes the preferred size plus
            /// Margin.Size.
            /// </summary>
            public int DesiredSize {
                get { return size.Width; }
            }
            public ToolStripItem Item {
                get { return item; }
            }
            public bool CanOverflow {
                get { return item.Overflow == ToolStripItemOverflow.AsNeeded; }
            }
            #endregion

            #region Public Methods

            /// <summary>
            /// Places the item inside its margins and returns the full width for the caller to
            /// advance x. With x = 10, width 50, margins 2 left and right, height 25 and margins 1
            /// top and bottom, the bounds are (12, 1, 46, 23) and 50 is returned.
            /// </summary>
            public int Layout(int x, int height, int fillWidth) {
                int width = GetWidth(fillWidth);
                Padding margin = item.Margin;
                StripHelper.SetBounds(item, x + margin.Left, margin.Top, width - margin.Horizontal, height - margin.Vertical);
                return width;
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// A filling strategy adds fillWidth times its weight to the measured width: desired
            /// 50, fillWidth 20 and weight 2 give 90. A null strategy is treated as Auto.
            /// </summary>
            private int GetWidth(int fillWidth) {
                int width = DesiredSize;
                ToolStripItemSizeStrategy strategy = Strategy ?? ToolStripItemSizeStrategy.Auto;
                if (strategy.Filling) {
                    width += fillWidth * strategy.Weight;
                }
                return width;
            }
            #endregion
        }

        /// <summary>
        /// Lays out a single row: items in order from the left after the grip, and the overflow
        /// button at the right edge.
        /// </summary>
        private class ToolBarLayoutEngine : System.Windows.Forms.Layout.LayoutEngine {
            #region Fields

            /// <summary>
            /// Width of the overflow button, also reserved by CalculateLayoutSize.
            /// </summary>
            public const int OverflowSize = 16;
            private readonly ToolBar owner;
            private readonly List<LayoutItem> layoutItems;

            #endregion

            #region Constructor
            public ToolBarLayoutEngine(ToolBar owner) {
                this.owner = owner;
                layoutItems = new List<LayoutItem>();
            }

            #endregion

            #region Public Properties

            public IEnumerable<LayoutItem> LayoutItems {
                get { return layoutItems; }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Measures every item and sums the widths and fill weights of those not forced to
            /// overflow. When the sum exceeds the width left after padding and grip, or any item is
            /// Always, it reserves the button width and marks AsNeeded items as overflow from the
            /// last one backwards until the sum fits. For example, width 200 with three AsNeeded
            /// items of 80 each: 240 &gt; 200, the space left becomes 184, the last item goes and
            /// 160 fits. Returning false reports to WinForms that the parent needs no new layout.
            /// </summary>
            public override bool Layout(object container, LayoutEventArgs layoutEventArgs) {
                layoutItems.Clear();
                int contentWidth = 0;
                int fillWeight = 0;
                ToolStripItemCollection items = owner.Items;
                bool hasOverflow = false;
                foreach (ToolStripItem item in items) {
                    Size itemPreferredSize = item.GetPreferredSize(Size.Empty) + item.Margin.Size;
                    ToolStripItemSizeStrategy itemLayoutStrategy = (item as IToolStripItem)?.SizeStrategy;
                    itemLayoutStrategy = itemLayoutStrategy ?? ToolStripItemSizeStrategy.Auto;
                    if (item.Overflow != ToolStripItemOverflow.Always) {
                        int itemWidth = itemPreferredSize.Width;
                        contentWidth += itemWidth;
                        if (itemLayoutStrategy.Filling) {
                            fillWeight += itemLayoutStrategy.Weight;
                        }
                    } else {
                        hasOverflow = true;
                    }
                    layoutItems.Add(new LayoutItem(item, itemPreferredSize, itemLayoutStrategy));
                }
                bool hasGrip = owner.GripStyle == ToolStripGripStyle.Visible;
                int spareWidth = owner.Width - owner.Padding.Horizontal;
                ToolStripButton grip = StripHelper.GripInternal(owner);
                int gripWidth = StripHelper.GripThickness + grip.Margin.Horizontal;
                if (hasGrip) {
                    spareWidth -= gripWidth;
                }
                // Never items are skipped by the backward walk, so the content can still exceed
                // the space after it ends.
                if (contentWidth > spareWidth || hasOverflow) {
                    spareWidth -= OverflowSize;
                    for (int i = layoutItems.Count - 1; contentWidth > spareWidth && i >= 0; i--) {
                        LayoutItem item = layoutItems[i];
                        if (!item.CanOverflow) {
                            continue;
                        }
                        item.IsOverflow = true;
                        contentWidth -= item.DesiredSize;
                        ToolStripItemSizeStrategy strategy = item.Strategy;
                        if (strategy.Filling) {
                            fillWeight -= strategy.Weight;
                        }
                    }
                }
                int x = 0;
                int height = owner.Height;
                // The grip is placed at x = 0 over the full height, without the toolbar's left
                // padding.
                if (hasGrip) {
                    Padding margin = grip.Margin;
                    StripHelper.SetBounds(grip, x + margin.Left, 0, gripWidth - margin.Horizontal, height);
                    x += gripWidth;
                }
                // Leftover width per unit of weight, by integer division: 10 spare pixels over a
                // total weight of 3 give 3 each and leave 1 pixel unused. With width 300, no grip
                // and items 100 and 50 (the second filling with weight 1), the filling item gets
                // 50 + 150 = 200.
                int fillWidth = fillWeight > 0 ? (spareWidth - contentWidth) / fillWeight : 0;
                foreach (LayoutItem item in layoutItems) {
                    ToolStripItem toolStripItem = item.Item;
                    // Items marked in the backward walk set hasOverflow here, since the first pass
                    // counted only Always items; an overflowed separator is skipped without
                    // setting it.
                    if (item.IsOverflow) {
                        if (toolStripItem is ToolStripSeparator) {
                            continue;
                        }
                        hasOverflow = true;
                        continue;
                    }
                    x += item.Layout(x, height, fillWidth);
                }
                if (hasOverflow) {
                    ToolStripOverflowButton button = owner.OverflowButton;
                    // Pinned to the toolbar's right edge, ignoring padding; this pass only ever
                    // shows the button and never hides it.
                    StripHelper.SetBounds(button, owner.Width - OverflowSize, 0, OverflowSize, height);
                    if (!button.Visible) {
                        button.Visible = true;
                    }
                }
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Draws IRenderableItem images and ButtonItem text through a per-item renderer or this
        /// one, and draws check marks as a symbol glyph.
        /// </summary>
        private class ToolBarRenderer : ToolStripSystemRenderer, IButtonItemRenderer {
            #region Protect Methods

            /// <summary>
            /// Omits the border only for an exact ToolBar; subclasses and other strips get the
            /// system border.
            /// </summary>
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
                if (e.ToolStrip.GetType() != typeof(ToolBar)) {
                    base.OnRenderToolStripBorder(e);
                }
            }

            /// <summary>
            /// Renderable items get an image rectangle computed to fit their glyph; other items use
            /// the system rendering.
            /// </summary>
            protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e) {
                IRenderableItem renderableItem = e.Item as IRenderableItem;
                if (renderableItem != null) {
                    RenderButtonItem(e, e.Item, renderableItem);
                } else {
                    base.OnRenderItemImage(e);
                }
            }

            /// <summary>
            /// A ButtonItem's own CustomRenderer takes precedence over this renderer's text
            /// drawing.
            /// </summary>
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
                ButtonItem buttonItem = e.Item as ButtonItem;
                if (buttonItem != null) {
                    (buttonItem.CustomRenderer ?? this).RenderItemText(e);
                } else {
                    base.OnRenderItemText(e);
                }
            }
            
            /// <summary>
            /// Draws Awesome.CheckString in a square at the left of the content area: its width is
            /// set to the content height and its height to the font height. The check font is
            /// created and disposed on each call.
            /// </summary>
            protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e) {
                ToolStripMenuItem menuItem = e.Item as ToolStripMenuItem;
                if (menuItem != null && menuItem.Checked) {
                    Graphics graphics = e.Graphics;
                    Rectangle contentRectangle = menuItem.ContentRectangle;
                    Color foreColor = GetForeColorFor(menuItem);
                    contentRectangle.Width = contentRectangle.Height;
                    contentRectangle.Height = menuItem.Font.Height;
                    using (Font checkFont = Awesome.CreateFont(menuItem.Font)) {
                        graphics.RenderText(Awesome.CheckString,
                            checkFont,
                            contentRectangle,
                            ContentAlignment.MiddleCenter,
                            foreColor,
                            useDisableGlyphTextColor: true);
                    }
                } else {
                    base.OnRenderItemCheck(e);
                }
            }
            #endregion

            #region Private Methods

            /// <summary>
            /// Sizes the image area to the glyph and places it according to the item's
            /// TextImageRelation; &gt;&gt; 1 halves the free space to centre it. With a content
            /// width of 40 and a glyph width of 16, the glyph starts 12 pixels in. Items not
            /// showing both image and text get the glyph centred in the image rectangle.
            /// </summary>
            private void RenderButtonItem(ToolStripItemImageRenderEventArgs e, ToolStripItem item, IRenderableItem renderableItem) {
                Rectangle imageRectangle = e.ImageRectangle;
                Size glyphSize = GetButtonItemGlyphSize(e);
                Rectangle contentRectangle = item.ContentRectangle;
                Rectangle itemImageRectangle = imageRectangle
                    ;
                if (item.DisplayStyle == ToolStripItemDisplayStyle.ImageAndText) {
                    switch (item.TextImageRelation) {
                        case TextImageRelation.ImageAboveText:
                            itemImageRectangle = new Rectangle(new Point(contentRectangle.X + ((contentRectangle.Width - glyphSize.Width) >> 1), imageRectangle.Y), glyphSize);
                            break;
                        case TextImageRelation.ImageBeforeText:
                            itemImageRectangle = new Rectangle(new Point(imageRectangle.X + ((itemImageRectangle.Width - glyphSize.Width) >> 1),
                                                    contentRectangle.Y + ((contentRectangle.Height - glyphSize.Height) >> 1)), glyphSize);
                            break;
                        case TextImageRelation.TextAboveImage:
                            itemImageRectangle = new Rectangle(new Point(contentRectangle.X + ((contentRectangle.Width - glyphSize.Width) >> 1), imageRectangle.Y), glyphSize);
                            break;
                        case TextImageRelation.TextBeforeImage:
                            itemImageRectangle = new Rectangle(new Point(imageRectangle.X,
                                       contentRectangle.Y + ((contentRectangle.Height - glyphSize.Height) >> 1)), glyphSize);
                            break;
                        case TextImageRelation.Overlay:
                            itemImageRectangle = imageRectangle;
                            break;
                    }
                    
                } else {
                    itemImageRectangle = imageRectangle.Extract(glyphSize, ContentAlignment.MiddleCenter);    
                }                            
                ToolStripItemImageRenderEventArgs imageRenderEventArgs
                    = new ToolStripItemImageRenderEventArgs(e.Graphics, item, e.Image, itemImageRectangle);
                (renderableItem.Renderer ?? this).RenderItemImage(imageRenderEventArgs);
            }

            /// <summary>
            /// Draws the item's IRenderable only when the item is a ButtonItem with a renderable on
            /// a ToolBar, using that toolbar's SymbolFont and the item's computed button state;
            /// everything else falls back to the base image rendering.
            /// </summary>
            void IButtonItemRenderer.RenderItemImage(ToolStripItemImageRenderEventArgs e) {
                ButtonItem item = e.Item as ButtonItem;
                if (item != null) {
                    IRenderable renderable = item.Renderable;
                    if (renderable != null) {
                        ToolBar toolBar = e.ToolStrip as ToolBar;
                        if (toolBar != null) {
                            renderable.Render(new DrawingContext(e.Graphics, e.ImageRectangle), toolBar.SymbolFont,
                                StripHelper.CalcButtonState(item));
                            return;
                        }
                    }
                }
                base.OnRenderItemImage(e);
            }

            /// <summary>
            /// Keeps the text rectangle's left and right edges inside the content rectangle, draws
            /// disabled items in GrayText, and adds an end ellipsis when a non-auto-sized item is
            /// exactly its DesiredWidth wide.
            /// </summary>
            void IButtonItemRenderer.RenderItemText(ToolStripItemTextRenderEventArgs e) {
                ButtonItem buttonItem = e.Item as ButtonItem;
                if (buttonItem != null) {
                    Graphics graphics = e.Graphics;
                    Color textColor = buttonItem.Enabled ? e.TextColor : SystemColors.GrayText;
                    Font textFont = e.TextFont;
                    string text = e.Text;
                    Rectangle textRectangle = e.TextRectangle;
                    Rectangle contentRectangle = buttonItem.ContentRectangle;
                    TextFormatFlags format0 = e.TextFormat;
                    Rectangle itemTextRectangle = Rectangle.FromLTRB(Math.Max(contentRectangle.X, textRectangle.X),
                                                  textRectangle.Y,
                                                  Math.Min(contentRectangle.Right, textRectangle.Right),
                                                  textRectangle.Bottom);
                    TextFormatFlags format = format0;
                    if (buttonItem.IsAutoSize == false && buttonItem.Width == buttonItem.DesiredWidth) {
                        format |= TextFormatFlags.EndEllipsis;
                    }
                    TextRenderer.DrawText(graphics, text, textFont, itemTextRectangle, textColor, format);
                } else {
                    base.OnRenderItemText(e);
                }
            }

            /// <summary>
            /// Returns the renderable's desired size when one can be measured with a ToolBar's
            /// SymbolFont, otherwise the image size, or empty when there is no image.
            /// </summary>
            private static Size GetButtonItemGlyphSize(ToolStripItemImageRenderEventArgs e) {
                ButtonItem buttonItem = e.Item as ButtonItem;
                if (buttonItem != null) {
                    IRenderable renderable = buttonItem.Renderable;
                    if (renderable != null) {
                        ToolBar toolBar = e.ToolStrip as ToolBar;
                        if (toolBar != null) {
                            return renderable.CalculateDesiredSize(
                                new DrawingContext(e.Graphics), toolBar.SymbolFont);
                        }
                    }
                    return e.Image != null ? e.Image.Size : Size.Empty;
                }
                return e.Image != null ? e.Image.Size : Size.Empty;
            }

            /// <summary>
            /// Disabled items use GrayText; selected or pressed ones use HighlightText; all others
            /// use MenuText.
            /// </summary>
            private static Color GetForeColorFor(ToolStripItem item) {
                return item.Enabled ? (item.Selected || item.Pressed ? SystemColors.HighlightText : SystemColors.MenuText) : SystemColors.GrayText;
            }

            #endregion
        }
        #endregion
    }
}
