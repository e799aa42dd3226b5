/*
 * Describes a menu item as observable state: text, image, shortcut, enabled and checked flags, a
 * child list, and an optional handler that Run invokes. Each setter passes its field, a comparer
 * and a property key to the base AssignPropertyValue. The matching ...Changed event registers its
 * handlers under that same key, which is what pairs a property with its event. The handler is
 * reached only through Run, which checks Enabled first.
 */
namespace Norsavex.Windows.Forms {
    using Norsavex.Collections.Generic;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public sealed class MenuItemSource : ItemSource {
        /// <summary>
        /// Null when the item is built with the children constructor, in which case Run returns
        /// false.
        /// </summary>
        private readonly Func<ItemSource, bool> handler;
        /// <summary>
        /// Every constructor creates an ObservableList here, but it is exposed only as ICollection.
        /// The reference never changes; only its contents do.
        /// </summary>
        private readonly ICollection<ItemSource> items;
        private bool enabled;
        private Image image;
        private bool isChecked;
        private System.Windows.Forms.Keys shortcut;
        private string text;

        public MenuItemSource(string text, Func<ItemSource, bool> handler)
            : this(text, null, System.Windows.Forms.Keys.None, handler) {
        }

        /// <summary>
        /// Enabled starts true, while IsChecked stays false until it is set.
        /// </summary>
        public MenuItemSource(string text, Image image, System.Windows.Forms.Keys shortcut, Func<ItemSource, bool> handler) {
            this.handler = handler;
            items = new ObservableList<ItemSource>();
            enabled = true;
            this.shortcut = shortcut;
            this.text = text;
            this.image = image;
        }

        /// <summary>
        /// Shortcut, text and image are read from the CommandKey once, at construction.
        /// </summary>
        public MenuItemSource(CommandKey commandKey, Func<ItemSource, bool> handler) {
            this.handler = handler;
            items = new ObservableList<ItemSource>();
            enabled = true;
            shortcut = commandKey.Shortcut;
            text = commandKey.Text;
            image = commandKey.Image;
        }

        /// <summary>
        /// Builds a submenu item with no handler, so Run always returns false for it, and its image
        /// stays null.
        /// </summary>
        public MenuItemSource(string text, params ItemSource[] children) {
            items = new ObservableList<ItemSource>(children);
            enabled = true;
            shortcut = System.Windows.Forms.Keys.None;
            this.text = text;
        }

        public bool Enabled {
            get { return enabled; }

            set { AssignPropertyValue (ref enabled, value, Comparand.Compare, ItemSourcePropertyKeys.Enabled); }
        }

        public Image Image {
            get { return image; }

            set { AssignPropertyValue (ref image, value, Comparand.Compare, ItemSourcePropertyKeys.Image); }
        }

        public bool IsChecked {
            get { return isChecked; }

            set { AssignPropertyValue (ref isChecked, value, Comparand.Compare, ItemSourcePropertyKeys.IsChecked); }
        }

        public ICollection<ItemSource> Items {
            get { return items; }
        }

        public System.Windows.Forms.Keys Shortcut {
            get { return shortcut; }

            // Keys is an enum, so equality is tested with == rather than Comparand.Compare.
            set { AssignPropertyValue (ref shortcut, value, (k1, k2) => k1 == k2, ItemSourcePropertyKeys.Shortcut); }
        }

        public string Text {
            get { return text; }

            set { AssignPropertyValue (ref text, value, Comparand.Compare, ItemSourcePropertyKeys.Text); }
        }

        /// <summary>
        /// The checks short-circuit in order. A disabled item, or one with no handler, returns
        /// false without calling the handler. Otherwise the handler's own result is returned, with
        /// this item as its argument.
        /// </summary>
        public bool Run() { return Enabled && handler != null && handler (this); }

        public event EventHandler EnabledChanged {
            add { AddHandler (ItemSourcePropertyKeys.Enabled, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Enabled, value); }
        }

        public event EventHandler ImageChanged {
            add { AddHandler (ItemSourcePropertyKeys.Image, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Image, value); }
        }

        public event EventHandler IsCheckedChanged {
            add { AddHandler (ItemSourcePropertyKeys.IsChecked, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.IsChecked, value); }
        }

        public event EventHandler ShortcutChanged {
            add { AddHandler (ItemSourcePropertyKeys.Shortcut, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Shortcut, value); }
        }

        public event EventHandler TextChanged {
            add { AddHandler (ItemSourcePropertyKeys.Text, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Text, value); }
        }
    }
}
