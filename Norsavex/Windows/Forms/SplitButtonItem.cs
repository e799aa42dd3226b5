/*
 * A tool-strip split button that gets its text, image, shortcut, enabled state and drop-down items
 * either from a bound ICommandController or from a SplitButtonItemSource, never both. Setting
 * Command or Source first locks out the other, because each setter returns silently while the
 * other is non-null. Drop-down entries are rebuilt from ItemsSource through StripHelper.Create,
 * and kept in step with IObservableEnumerable change events. Clicks and shortcuts go through Exec,
 * which runs the command or the source. Size-affecting property changes are reported to the host
 * through StripHelper so a StatusBar can recompute its layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Norsavex.ComponentModel;
using WF = System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public sealed class SplitButtonItem : WF.ToolStripSplitButton, IRenderableItem, IItemSourceConsumer, IToolStripItem, Norsavex.Xaml.IAddChild<ToolStripMenuItem>, Norsavex.Xaml.IAddChild, Norsavex.Xaml.IAddChild<ToolStripSeparator> {
        private const Keys ShortcutKeysDefault = Keys.None;
        private const ToolStripItemDisplayStyle DisplayStyleDefault = ToolStripItemDisplayStyle.Image;
        /// <summary>
        /// Handed to command.Bind whenever Command is assigned. Where an entry has two names, the
        /// second differs from this item's property name (Enabled/IsReady, ShortcutKeys/Shortcut).
        /// </summary>
        private static readonly PropertyLink[] Props = new PropertyLink[]{
            new PropertyLink("Enabled", "IsReady"),
            new PropertyLink("Image"),
            new PropertyLink("Text"),
            new PropertyLink("ShortcutKeys", "Shortcut"),
        };
        private ICommandController command;
        /// <summary>
        /// Token returned by command.Bind; it must be passed back to Unbind for the same command,
        /// then cleared.
        /// </summary>
        private object bindCookie;
        private SplitButtonItemSource source;
        private object itemsSource;
        private Keys shortcutKeys = Keys.None;
        private IButtonItemRenderer renderer;
        private bool @checked;

        public SplitButtonItem() : this(null) { }
        public SplitButtonItem(SplitButtonItemSource source) {
            base.DisplayStyle = DisplayStyleDefault;
            Margin = new Padding(0);
            Source = source;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IToolStripItemHost Host {
            get; set;
        }

        [DefaultValue(null)]
        public IButtonItemRenderer CustomRenderer {
            // The renderer set on this item takes precedence; if it is null, the source's
            // CustomRenderer is used, and the result is null when there is no source.
            get {
                var ret = renderer;
                if(ret == null) {
                    var src = source;
                    if(null == src) {
                        return null;
                    }
                    ret = src.CustomRenderer;
                }
                return ret;
            }
            set {
                // Compares only the locally stored renderer, not the effective one, so assigning
                // null while a source supplies a renderer is a no-op if the field is already null.
                if(object.Equals(renderer, value)) {
                    return;
                }
                renderer = value;
                Invalidate();
            }
        }

        [DefaultValue(DisplayStyleDefault)]
        public override ToolStripItemDisplayStyle DisplayStyle {
            get { return base.DisplayStyle; }
            set {
                if(DisplayStyle != value) {
                    base.DisplayStyle = value;
                    // Only a real change reaches the host, which for a StatusBar recomputes its
                    // LayoutSize and relays out.
                    StripHelper.NotifyHostPreferredSizeChanged(this);
                }
            }
        }

        [DefaultValue(false)]
        public bool Checked {
            get { return @checked; }
            set {
                if(@checked != value) {
                    @checked = value;
                    Invalidate();
                }
            }
        }

        [DefaultValue(null)]
        public override Image Image {
            get { return base.Image; }
            set {
                if(!object.Equals(base.Image, value)) {
                    base.Image = value;
                    StripHelper.NotifyHostPreferredSizeChanged(this);
                }
            }
        }

        [DefaultValue(TextImageRelation.ImageBeforeText)]
        public TextImageRelation TextImageRelation {
            get { return base.TextImageRelation; }
            set {
                if(TextImageRelation != value) {
                    base.TextImageRelation = value;
                    StripHelper.NotifyHostPreferredSizeChanged(this);
                }
            }
        }

        [DefaultValue(null)]
        public ICommandController Command {
            get { return command; }
            set {
                if(command == value) {
                    return;
                }
                // Ignored while a Source is attached; the source's own values drive the item
                // instead.
                if(null != source) {
                    return;
                }
                // The old binding is released before the new one is made, so the item is never
                // bound to two commands at once.
                if(command != null) {
                    command.Unbind(this, bindCookie);
                    bindCookie = null;
                }
                command = value;
                if(command != null) {
                    bindCookie = command.Bind(this, Props);
                }
            }
        }

        [DefaultValue(null)]
        public object CommandParameter { get; set; }

        [DefaultValue(null)]
        public object ItemsSource {
            get { return itemsSource; }
            set {
                if(itemsSource == value) {
                    return;
                }
                // Unsubscribing from the old collection before replacing the field is required;
                // doing it afterwards would try to unsubscribe from the new one and leave the old
                // one firing ObservableChanged.
                WireItemsSourceEvents(false);
                itemsSource = value;
                WireItemsSourceEvents(true);
                CreateItemsCore();
            }
        }
        [DefaultValue(null)]
        public SplitButtonItemSource Source {
            get { return source; }
            set {
                if(source == value) {
                    return;
                }
                // Ignored while a Command is bound, mirroring the check in the Command setter.
                if(null != command) {
                    return;
                }

                WireSourceEvents(false);
                // Drop-down items that came from the outgoing source's Items are cleared; an
                // ItemsSource assigned independently is kept.
                if(((null != source) && object.Equals(itemsSource, source.Items))) {
                    ItemsSource = null;
                }
                source = value;
                WireSourceEvents(true);
                // Each property is copied through this item's own setters so the host is notified.
                // Setting Source to null keeps the last copied values.
                if(null != source) {
                    DisplayStyle = source.DisplayStyle;
                    Enabled = source.Enabled;
                    Image = source.Image;
                    ShortcutKeys = source.Shortcut;
                    SizeStrategy = source.SizeStrategy;
                    Overflow = source.Overflow;
                    Text = source.Text;
                    TextImageRelation = source.TextImageRelation;
                    if(null == itemsSource) {
                        ItemsSource = source.Items;
                    }
                }
            }
        }

        [DefaultValue(Keys.None)]
        public Keys ShortcutKeys {
            get {
                return shortcutKeys;
            }
            // Stored only; IToolStripItem.ProcessShortcut is the sole reader.
            set {
                if(shortcutKeys == value) {
                    return;
                }
                shortcutKeys = value;
            }
        }

        protected override void Dispose(bool disposing) {
            // Unbinding and unsubscribing sit in try so base.Dispose always runs even if Unbind
            // throws.
            try {
                if(command != null) {
                    command.Unbind(this, bindCookie);
                    bindCookie = null;
                }

                WireSourceEvents(false);
                WireItemsSourceEvents(false);
            } finally {
                base.Dispose(disposing);
            }
        }

        protected override void OnTextChanged(EventArgs e) {
            base.OnTextChanged(e);
            StripHelper.NotifyHostPreferredSizeChanged(this);
        }

        protected override void OnButtonClick(EventArgs e) {
            // When Exec handles the click, the base ButtonClick event is not raised; handlers
            // attached to it run only when there is no enabled command or source, or it returned
            // false.
            if(Exec()) {
                return;
            }
            base.OnButtonClick(e);
        }

        public override Size GetPreferredSize(Size constrainingSize) {
            // Adds the owner's ImageScalingSize to the width and raises the height to at least
            // that size: a base 40x22 with a 16x16 scaling size gives 56x22. Without an owner the
            // base size is returned unchanged.
            var ret = base.GetPreferredSize(constrainingSize);
            var strip = Owner;
            if(null != strip) {
                var size = strip.ImageScalingSize;
                ret.Width += size.Width;
                ret.Height = Math.Max(ret.Height, size.Height);
            }
            return ret;
        }

        /// <summary>
        /// A no-op while source is null, so callers may invoke it unconditionally; it must run with
        /// false before source is reassigned and with true after.
        /// </summary>
        private void WireSourceEvents(bool wire) {
            if(source == null) {
                return;
            }
            if(wire) {
                source.DisplayStyleChanged += SourceDisplayStyleChanged;
                source.EnabledChanged += SourceEnabledChanged;
                source.ImageChanged += SourceImageChanged;
                source.ShortcutChanged += SourceShortcutChanged;
                source.SizeStrategyChanged += SourceSizeStrategyChanged;
                source.OverflowChanged += SourceOverflowChanged;
                source.TextChanged += SourceTextChanged;
                source.TextImageRelationChanged += SourceTextImageRelationChanged;
            } else {
                source.DisplayStyleChanged -= SourceDisplayStyleChanged;
                source.EnabledChanged -= SourceEnabledChanged;
                source.ImageChanged -= SourceImageChanged;
                source.ShortcutChanged -= SourceShortcutChanged;
                source.SizeStrategyChanged -= SourceSizeStrategyChanged;
                source.OverflowChanged -= SourceOverflowChanged;
                source.TextChanged -= SourceTextChanged;
                source.TextImageRelationChanged -= SourceTextImageRelationChanged;
            }
        }

        /// <summary>
        /// Only IObservableEnumerable collections are tracked; any other enumerable is read once by
        /// CreateItemsCore and later changes are not seen.
        /// </summary>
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

        /// <summary>
        /// The new entry is always appended at the end of the drop-down; the event's position is
        /// not used. If Create returns null nothing is added.
        /// </summary>
        private void AddItem(ItemSource item) {
            var ddItems = DropDown;
            var newItem = StripHelper.Create(item, t => StripHelper.MenuAcceptable(t, false));
            try {
                if(null != newItem) {
                    ddItems.SuspendLayout();
                    try {
                        ddItems.Items.Add(newItem);
                    } finally {
                        ddItems.ResumeLayout();
                    }
                    // Once added, the drop-down owns the item; clearing the local keeps the
                    // finally block from disposing it. If Add throws, the item is disposed there
                    // instead.
                    newItem = null;
                }
            } finally {
                if(null != newItem) {
                    newItem.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes and disposes only the first drop-down entry whose IItemSourceConsumer.Source
        /// matches; entries without that interface, such as ones added by AddChild, are never
        /// matched. No match leaves the drop-down untouched.
        /// </summary>
        private void RemoveItem(ItemSource item) {
            var ddItems = DropDown;
            ddItems.SuspendLayout();
            try {
                var items = ddItems.Items;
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
                ddItems.ResumeLayout();
            }
        }

        private void CreateItemsCore() {
            var ddItems = DropDown;
            ddItems.SuspendLayout();
            try {
                var items = ddItems.Items;
                var count = items.Count;
                // Items are copied to an array before being disposed so disposal cannot disturb
                // iteration over the live collection. Every existing entry is disposed, including
                // ones added through AddChild.
                var clone = new ToolStripItem[count];
                items.CopyTo(clone, 0);
                for(int i = 0; i < count; i++) {
                    clone[i].Dispose();
                }
                items.Clear();

                // If ItemsSource is null or not an IEnumerable<ItemSource>, the drop-down is left
                // empty. Sources that Create turns into null are skipped.
                var itemsSource = this.itemsSource as IEnumerable<ItemSource>;
                if(null != itemsSource) {
                    items.AddRange(itemsSource.Select(i =>
                            StripHelper.Create(i, t => StripHelper.MenuAcceptable(t, false))
                        ).Where(i => null != i).ToArray());
                }
            } finally {
                ddItems.ResumeLayout();
            }
        }

        /// <summary>
        /// Returns false when disabled or when neither a command nor a source is attached. Command
        /// takes precedence and receives CommandParameter; the source's Run takes no parameter.
        /// </summary>
        private bool Exec() {
            if(Enabled) {
                ICommandController cmd = command;
                if(cmd == null) {
                    if(null == source) {
                        return false;
                    }
                    return source.Run();
                }
                return cmd.Run(this.CommandParameter);
            }
            return false;
        }

        private void SourceDisplayStyleChanged(object sender, EventArgs e) {
            DisplayStyle = source.DisplayStyle;
        }

        private void SourceEnabledChanged(object sender, EventArgs e) {
            Enabled = source.Enabled;
        }

        private void SourceImageChanged(object sender, EventArgs e) {
            Image = source.Image;
        }

        private void SourceShortcutChanged(object sender, EventArgs e) {
            ShortcutKeys = source.Shortcut;
        }

        /// <summary>
        /// SizeStrategy is a plain auto-property with no notification, so the host is told to relay
        /// out here explicitly.
        /// </summary>
        private void SourceSizeStrategyChanged(object sender, EventArgs e) {
            SizeStrategy = source.SizeStrategy;
            StripHelper.HostPerformLayout(this);
        }

        private void SourceOverflowChanged(object sender, EventArgs e) {
            Overflow = source.Overflow;
        }

        private void SourceTextChanged(object sender, EventArgs e) {
            Text = source.Text;
        }

        private void SourceTextImageRelationChanged(object sender, EventArgs e) {
            TextImageRelation = source.TextImageRelation;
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

        #region IRenderableItem

        /// <summary>
        /// Exposes the effective renderer, including the fallback to the source's renderer.
        /// </summary>
        IButtonItemRenderer IRenderableItem.Renderer { get { return CustomRenderer; } }

        #endregion //IRenderableItem

        #region IItemSourceConsumer

        /// <summary>
        /// Lets a parent's RemoveItem match this item to the ItemSource it was created from.
        /// </summary>
        ItemSource IItemSourceConsumer.Source { get { return Source; } }

        #endregion //IItemSourceConsumer

        #region IToolStripItem

        /// <summary>
        /// Read by StatusBarLayoutEngine, which treats null as ToolStripItemSizeStrategy.Auto.
        /// </summary>
        [DefaultValue(null)]
        public ToolStripItemSizeStrategy SizeStrategy { get; set; }

        /// <summary>
        /// Disabled items consume nothing, not even for their drop-down. The own shortcut fires
        /// only if it is non-None, equals keyData exactly and Exec succeeds. With Ctrl+S assigned
        /// but no command or source, Exec returns false and Ctrl+S is offered to the drop-down
        /// items instead.
        /// </summary>
        bool IToolStripItem.ProcessShortcut(Keys keyData) {
            if(Enabled) {
                var myKey = ShortcutKeys;
                if(myKey != Keys.None && myKey == keyData && Exec()) {
                    return true;
                }

                return StripHelper.ProcessShortcut(this.DropDownItems, keyData);
            }
            return false;
        }

        #endregion //IToolStripItem

        #region IAddChild

        public void AddChild(ToolStripMenuItem child) {
            DropDownItems.Add(child);
        }

        public void AddChild(ToolStripSeparator child) {
            DropDownItems.Add(child);
        }

        /// <summary>
        /// Untyped entry point for Norsavex.Xaml. Only ToolStripMenuItem and ToolStripSeparator are
        /// accepted; any other object, including null, throws ArgumentOutOfRangeException.
        /// </summary>
        void Norsavex.Xaml.IAddChild.AddChild(object child) {
            var m = child as ToolStripMenuItem;
            if(m != null) {
                AddChild(m);
                return;
            }
            var s = child as ToolStripSeparator;
            if(s != null) {
                AddChild(s);
                return;
            }
            throw new ArgumentOutOfRangeException();
        }

        #endregion //IAddChild
    }
}
