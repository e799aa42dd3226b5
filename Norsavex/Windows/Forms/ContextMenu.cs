/*
 * Context menu whose entries are either added directly as menu items and separators through
 * IAddChild, or generated from an ItemsSource of ItemSource objects via StripHelper.Create. When
 * the source is an IObservableEnumerable, its Changed events add, remove or rebuild entries;
 * otherwise the list is built once when ItemsSource is set. The font comes from an appearance
 * provider, and font changes are recorded in a property store.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
    [ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(ContextMenu), "Images.ContextMenu.bmp")]
    public sealed class ContextMenu : ContextMenuStrip, IAddChild<ToolStripMenuItem>, IAddChild, IAddChild<ToolStripSeparator>, ISupportInitialize, IAppearancable
    {
        /// <summary>
        /// Holds font overrides; ApplyAppearance locks it while assigning the font.
        /// </summary>
        private readonly PropertyStore store;

        public ContextMenu()
        {
            store = new PropertyStore();

            Renderer = new ContextMenuRenderer();

            ApplyAppearance();
        }

        private object itemsSource;

        [DefaultValue(null)]
        public object ItemsSource
        {
            get
            {
                return itemsSource;
            }
            set
            {
                if (itemsSource == value)
                {
                    return;
                }

                // The old value is unwired before it is replaced; otherwise the old collection
                // would keep calling into this menu.
                WireItemsSourceEvents(false);

                itemsSource = value;

                WireItemsSourceEvents(true);

                // Any assignment, null included, disposes every current entry, even those added
                // through AddChild, and rebuilds from the new value.
                CreateItemsCore();
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                WireItemsSourceEvents(false);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // The font is recorded before base handling; during ApplyAppearance this same path
            // runs with the store locked.
            PropertyStore.OverrideProperty(store, AppearanceKey.Font, Font);

            base.OnFontChanged(e);

            Invalidate();
        }

        private void WireItemsSourceEvents(bool wire)
        {
            var ec = itemsSource as IObservableEnumerable;

            if (ec == null)
            {
                return;
            }

            if (wire)
            {
                ec.Changed += ObservableChanged;
            }
            else
            {
                ec.Changed -= ObservableChanged;
            }
        }

        private void AddItem(int index, ItemSource item)
        {
            // Create can return null, and nothing is inserted then.
            var ctl = StripHelper.Create(item, t => StripHelper.MenuAcceptable(t, false));

            try
            {
                if (ctl != null)
                {
                    SuspendLayout();

                    try
                    {
                        // The index is clamped: NewIndex 7 on a menu with 3 entries inserts at
                        // position 3, the end.
                        Items.Insert(Math.Min(index, Items.Count), ctl);
                    }
                    finally
                    {
                        ResumeLayout();
                    }

                    // Once the collection owns the item, clearing ctl keeps the finally block from
                    // disposing it; if Insert throws, the item is disposed instead.
                    ctl = null;
                }
            }
            finally
            {
                if (ctl != null)
                {
                    ctl.Dispose();
                }
            }
        }

        private void RemoveItem(ItemSource item)
        {
            SuspendLayout();

            try
            {
                var coll = Items;

                // n is cached, so the loop must stop after a removal; only the first entry whose
                // source equals item is removed and disposed.
                for (int i = 0, n = coll.Count; i < n; i++)
                {
                    var ctl = coll[i];

                    var ich = ctl as IItemSourceConsumer;

                    if (ich != null && ich.Source == item)
                    {
                        coll.RemoveAt(i);
                        ctl.Dispose();
                        break;
                    }
                }
            }
            finally
            {
                ResumeLayout(true);
            }
        }

        private void CreateItemsCore()
        {
            SuspendLayout();

            try
            {
                var coll = Items;
                var collCount = coll.Count;
                // Entries are copied out first because disposing a ToolStripItem removes it from
                // its owner's Items, which would shift the live collection during the loop.
                var collItems = new ToolStripItem[collCount];
                coll.CopyTo(collItems, 0);

                for (int i = 0; i < collCount; i++)
                {
                    collItems[i].Dispose();
                }

                coll.Clear();

                // Only an IEnumerable<ItemSource> produces entries; any other value, or null,
                // leaves the menu empty, and entries that Create returns as null are dropped.
                var enumerable = itemsSource as System.Collections.Generic.IEnumerable<ItemSource>;

                if (enumerable != null)
                {
                    coll.AddRange(enumerable.Select(i => StripHelper.Create(i, t => StripHelper.MenuAcceptable(t, false))).Where(i => i != null).ToArray());
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        public void ApplyAppearance()
        {
            var appear = AppearanceProvider.GetAppearance(this);

            // The font is looked up in the store with the appearance font as the second argument,
            // then assigned while the store is locked.
            var font = store.GetProperty(AppearanceKey.Font, appear.Font);

            store.Lock();

            try
            {
                Font = font;
            }
            finally
            {
                store.Unlock();
            }
        }

        private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e)
        {
            // Fetch changes nothing; Reset rebuilds every entry.
            switch (e.ChangedType)
            {
                case ObservableEnumerableChangedType.Add:
                    AddItem(e.NewIndex, (ItemSource)e.NewItem);
                    break;
                case ObservableEnumerableChangedType.Change:
                    throw new NotSupportedException("not yet");
                case ObservableEnumerableChangedType.Remove:
                    RemoveItem((ItemSource)e.OldItem);
                    break;
                case ObservableEnumerableChangedType.Fetch:
                    break;
                case ObservableEnumerableChangedType.Reset:
                    CreateItemsCore();
                    break;
            }
        }

        #region Implementation of ISupportInitialize
        /// <summary>
        /// BeginInit and EndInit must be paired; EndInit resumes with an immediate layout.
        /// </summary>
        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(true);
        }

        #endregion

        #region Implementation of IAddChild<in ToolStripSeparator>

        public void AddChild(ToolStripSeparator child)
        {
            Items.Add(child);
        }

        #endregion

        #region Implementation of IAddChild<in ToolStripMenuItem>
        
        public void AddChild(ToolStripMenuItem child)
        {
            Items.Add(child);
        }
        
        #endregion

        #region Implementation of IAddChild

        /// <summary>
        /// Accepts only menu items and separators, tried in that order; anything else, null
        /// included, throws ArgumentOutOfRangeException.
        /// </summary>
        void IAddChild.AddChild(object child)
        {
            var mi = child as ToolStripMenuItem;
            if (mi == null)
            {
                var sep = child as ToolStripSeparator;
                if (sep == null)
                {
                    throw new ArgumentOutOfRangeException();
                }

                AddChild(sep);

                return;
            }

            AddChild(mi);
        }

        #endregion

        void IAppearancable.Apply()
        {
            ApplyAppearance();
        }

        /// <summary>
        /// Adds no overrides; the constructor installs it, so the menu draws with the system look.
        /// </summary>
        private sealed class ContextMenuRenderer : ToolStripSystemRenderer
        {
        }
    }
}
