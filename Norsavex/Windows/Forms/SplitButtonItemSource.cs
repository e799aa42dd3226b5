/*
 * Describes a split button as observable state: text, image, shortcut, enabled flag, display
 * style, overflow, text-image relation and a list of child items. It also holds an optional
 * handler and a renderer that is fixed at construction. Each setter passes its field, a comparer
 * and a property key to the base AssignPropertyValue, and the matching ...Changed event registers
 * its handlers under that same key. The handler is reached only through Run, which checks Enabled
 * first.
 */
namespace Norsavex.Windows.Forms {
    using Collections.Generic;
    using System;
    using System.Drawing;

    public sealed class SplitButtonItemSource : ItemSource {
        /// <summary>
        /// May be null, in which case Run returns false.
        /// </summary>
        private readonly Func<ItemSource, bool> handler;
        /// <summary>
        /// Seeded from the constructor's children and exposed as the concrete ObservableList. The
        /// field itself is never replaced.
        /// </summary>
        private readonly ObservableList<ItemSource> items;
        private System.Windows.Forms.ToolStripItemDisplayStyle displayStyle;
        private bool enabled;
        private Image image;
        private System.Windows.Forms.ToolStripItemOverflow overflow;
        private System.Windows.Forms.Keys shortcut;
        private string text;
        private System.Windows.Forms.TextImageRelation textImageRelation;

        /// <summary>
        /// Both constructors apply the same defaults: Image display style, AsNeeded overflow,
        /// ImageBeforeText and enabled. Only text, image, shortcut, handler, renderer and children
        /// come from the arguments.
        /// </summary>
        public SplitButtonItemSource(
            string text, Image image, System.Windows.Forms.Keys shortcut, Func<ItemSource, bool> handler,
            IButtonItemRenderer customRenderer, params ItemSource[] children) {
            this.handler = handler;
            // When no children are passed, params yields an empty array and the list starts empty.
            items = new ObservableList<ItemSource>(children);
            displayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            enabled = true;
            this.image = image;
            overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.shortcut = shortcut;
            this.text = text;
            textImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CustomRenderer = customRenderer;
        }

        public SplitButtonItemSource(
            CommandKey command, Func<ItemSource, bool> handler, IButtonItemRenderer customRenderer, params ItemSource[] children) {
            this.handler = handler;
            items = new ObservableList<ItemSource>(children);
            displayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            enabled = true;
            // Image, shortcut and text are read from the CommandKey once, here.
            image = command.Image;
            overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            shortcut = command.Shortcut;
            text = command.Text;
            textImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            CustomRenderer = customRenderer;
        }

        /// <summary>
        /// Only the constructors set this; the private setter keeps it fixed for the item's
        /// lifetime, and a null renderer is stored as given.
        /// </summary>
        public IButtonItemRenderer CustomRenderer { get; private set; }

        public System.Windows.Forms.ToolStripItemDisplayStyle DisplayStyle {
            get { return displayStyle; }

            // Enum-typed properties compare with == instead of Comparand.Compare.
            set { AssignPropertyValue (ref displayStyle, value, (ds1, ds2) => ds1 == ds2, ItemSourcePropertyKeys.DisplayStyle); }
        }

        public bool Enabled {
            get { return enabled; }

            set { AssignPropertyValue (ref enabled, value, Comparand.Compare, ItemSourcePropertyKeys.Enabled); }
        }

        public Image Image {
            get { return image; }

            set { AssignPropertyValue (ref image, value, Comparand.Compare, ItemSourcePropertyKeys.Image); }
        }

        /// <summary>
        /// The reference is read-only, so callers change the children by editing this list in
        /// place.
        /// </summary>
        public ObservableList<ItemSource> Items {
            get { return items; }
        }

        public System.Windows.Forms.ToolStripItemOverflow Overflow {
            get { return overflow; }

            set { AssignPropertyValue (ref overflow, value, (o1, o2) => o1 == o2, ItemSourcePropertyKeys.Overflow); }
        }

        public System.Windows.Forms.Keys Shortcut {
            get { return shortcut; }

            set { AssignPropertyValue (ref shortcut, value, (k1, k2) => k1 == k2, ItemSourcePropertyKeys.Shortcut); }
        }

        public string Text {
            get { return text; }

            set { AssignPropertyValue (ref text, value, Comparand.Compare, ItemSourcePropertyKeys.Text); }
        }

        public System.Windows.Forms.TextImageRelation TextImageRelation {
            get { return textImageRelation; }

            set { AssignPropertyValue (ref textImageRelation, value, (tir1, tir2) => tir1 == tir2, ItemSourcePropertyKeys.TextImageRelation); }
        }

        /// <summary>
        /// When the item is disabled or has no handler, this returns false without calling the
        /// handler. Otherwise it returns the handler's result, passing this item as the argument.
        /// </summary>
        public bool Run() { return Enabled && handler != null && handler (this); }

        public event EventHandler DisplayStyleChanged {
            add { AddHandler (ItemSourcePropertyKeys.DisplayStyle, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.DisplayStyle, value); }
        }

        public event EventHandler EnabledChanged {
            add { AddHandler (ItemSourcePropertyKeys.Enabled, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Enabled, value); }
        }

        public event EventHandler ImageChanged {
            add { AddHandler (ItemSourcePropertyKeys.Image, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Image, value); }
        }

        /// <summary>
        /// No change event exists for CustomRenderer or Items, since the renderer is not reassigned
        /// after construction and the list reference never changes.
        /// </summary>
        public event EventHandler OverflowChanged {
            add { AddHandler (ItemSourcePropertyKeys.Overflow, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Overflow, value); }
        }

        public event EventHandler ShortcutChanged {
            add { AddHandler (ItemSourcePropertyKeys.Shortcut, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Shortcut, value); }
        }

        public event EventHandler TextChanged {
            add { AddHandler (ItemSourcePropertyKeys.Text, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Text, value); }
        }

        public event EventHandler TextImageRelationChanged {
            add { AddHandler (ItemSourcePropertyKeys.TextImageRelation, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.TextImageRelation, value); }
        }
    }
}
