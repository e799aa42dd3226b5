/*
 * A menu item whose state comes from one of two places: an ICommandController bound through a
 * shared property-link table, or a MenuItemSource whose values are copied in and then followed
 * through its change events. The two are exclusive. While one is set, assignments to the other are
 * ignored, so it must be cleared first. ItemsSource fills the drop-down with items built by
 * StripHelper.Create and, for observable collections, keeps it in step with adds, removes and
 * clears. Clicks and shortcut keys both go through Exec, which runs the command or source only for
 * an enabled item with no children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Represents a menu item.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.ContextMenuStrip)]
    public sealed class MenuItem : ToolStripMenuItem, IItemSourceConsumer, IToolStripItem, IAddChild<ToolStripMenuItem>, IAddChild<ToolStripSeparator>
    {

        /// <summary>
        /// Property links handed to ICommandController.Bind each time a command is attached; static
        /// and readonly, so every instance shares the one table.
        /// </summary>
        private static readonly PropertyLink[] Props = new PropertyLink[]
        {
            new PropertyLink("Enabled", "IsReady"),
            new PropertyLink("Image"),
            new PropertyLink("Text"),
            new PropertyLink("ShortcutKeys", "Shortcut"),
        };

        private ICommandController command;
        /// <summary>
        /// Token returned by Bind that must be passed back to Unbind for the same controller; it is
        /// reset to null after each unbind.
        /// </summary>
        private object bindCookie;
        private MenuItemSource source;
        /// <summary>
        /// Holds either the current source's Items or a collection set directly; the Source setter
        /// compares against source.Items to tell which.
        /// </summary>
        private object itemsSource;

        /// <summary>
        /// Initializes a new instance of the MenuItem class.
        /// </summary>
        public MenuItem() : this(null) { }

        /// <summary>
        /// Initializes a new instance of the MenuItem class with the specified source.
        /// </summary>
        /// <param name="source">A source.</param>
        public MenuItem(MenuItemSource source)
        {
            // Passing null here leaves the setter's early return in effect, so a default item
            // wires nothing and keeps its ItemsSource untouched.
            this.Source = source;
            this.ImageScaling = ToolStripItemImageScaling.None;
        }


        /// <summary>
        /// Gets or sets the command controller.
        /// </summary>
        [DefaultValue(null)]
        public ICommandController Command
        {
            get
            {
                return this.command;
            }
            set
            {
                // Reassigning the same controller is a no-op, which avoids an Unbind/Bind cycle
                // and a new cookie.
                if (this.command == value)
                {
                    return;
                }

                // While a Source is present, a new Command is ignored without error, so the getter
                // keeps returning the old value.
                if (this.source == null)
                {
                    if (this.command != null)
                    {
                        // The old controller is released with its own cookie before the field is
                        // overwritten, so the cookie always matches the controller it came from.
                        this.command.Unbind(this, this.bindCookie);
                        this.bindCookie = null;
                    }

                    this.command = value;

                    if (this.command != null)
                    {
                        this.bindCookie = this.command.Bind(this, Props);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        [DefaultValue(null)]
        public object CommandParameter { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        [DefaultValue(null)]
        public MenuItemSource Source
        {
            get
            {
                return this.source;
            }
            set
            {
                if (this.source == value)
                {
                    return;
                }

                // Mirror of the Command rule: while a command is attached, assigning Source has no
                // effect.
                if (this.command == null)
                {
                    // True when ItemsSource is empty or still equals the outgoing source's Items.
                    // Only then does the new source's Items replace it. For example, if the caller
                    // set ItemsSource to a list L that is not the old source's Items, switching
                    // sources keeps L.
                    bool itemSource = this.itemsSource == null || (this.source != null && this.itemsSource == this.source.Items);

                    // Unsubscribe from the old source before replacing it, so the handlers, which
                    // read this.source, never fire for a source that is no longer current.
                    this.WireSourceEvents(false);
                    this.source = value;
                    this.WireSourceEvents(true);

                    if (this.source != null)
                    {
                        // State is copied once here; later changes arrive through the
                        // Source*Changed handlers wired just above.
                        this.Checked = this.source.IsChecked;
                        this.Enabled = this.source.Enabled;
                        this.Image = this.source.Image;
                        this.ShortcutKeys = this.source.Shortcut;
                        this.Text = this.source.Text;
                        if (itemSource)
                        {
                            this.ItemsSource = this.source.Items;
                        }
                    }
                    else if (itemSource)
                    {
                        this.ItemsSource = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        [DefaultValue(null)]
        public object ItemsSource
        {
            get
            {
                return this.itemsSource;
            }
            set
            {
                if (this.itemsSource == value)
                {
                    return;
                }

                // The old collection's Changed handler is removed before the field changes, and
                // CreateItemsCore then rebuilds the whole drop-down from the new value.
                this.WireItemsSourceEvents(false);
                this.itemsSource = value;
                this.WireItemsSourceEvents(true);
                this.CreateItemsCore();
            }
        }

        /// <inheritdoc />
        protected override void OnPaint(PaintEventArgs e)
        {
            // Where WinForms keeps no internal menu layout (Mono), the base class paints the item.
            if (this.Owner != null && StripHelper.GetInternalLayout(this) == null)
            {
                base.OnPaint(e);
            }
            else if (this.Owner != null)
            {
                // With an internal layout available, the item paints itself in this order:
                // background, check, text and shortcut, submenu arrow, then image.
                var renderer = StripHelper.GetRenderer(this);
                var g = e.Graphics;

                renderer.DrawMenuItemBackground(new ToolStripItemRenderEventArgs(g, this));

                var textColor = SystemColors.MenuText;

                // Top-level items without visual styles keep MenuText even when selected. Other
                // items switch to HighlightText while selected or pressed.
                if (!StripHelper.IsTopLevel(this) || ToolStripManager.VisualStylesEnabled)
                {
                    if (this.Selected || this.Pressed)
                    {
                        textColor = SystemColors.HighlightText;
                    }
                    else
                    {
                        textColor = SystemColors.MenuText;
                    }
                }

                var rtl = this.RightToLeft == RightToLeft.Yes;
                var helper = StripHelper.GetInternalLayout(this);

                if (helper != null && helper.UseMenuLayout)
                {
                    if (this.CheckState != CheckState.Unchecked && helper.PaintCheck)
                    {
                        var crect = helper.CheckRectangle;
                        // A zero-width check rectangle means the layout reserved no check column,
                        // so nothing is drawn.
                        if (crect.Width != 0)
                        {
                            renderer.DrawItemCheck(new ToolStripItemImageRenderEventArgs(g, this, StripHelper.GetCheckedImage(this), crect));
                        }
                    }

                    if ((this.DisplayStyle & ToolStripItemDisplayStyle.Text) == ToolStripItemDisplayStyle.Text)
                    {
                        renderer.DrawItemText(new ToolStripItemTextRenderEventArgs(g, this, this.Text, helper.TextRectangle, textColor, this.Font, rtl ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft));
                        // The shortcut is drawn in the same TextRectangle with the opposite
                        // alignment, so label and shortcut sit at the two ends of one row.
                        // Right-to-left swaps the sides.
                        bool showShortcut = this.ShowShortcutKeys;

                        // At run time an item with sub-items hides its shortcut; in the designer
                        // it is still shown.
                        if (!this.DesignMode)
                        {
                            showShortcut = showShortcut && !this.HasDropDownItems;
                        }

                        if (showShortcut)
                        {
                            renderer.DrawItemText(new ToolStripItemTextRenderEventArgs(g, this, StripHelper.ShortcutToText(this.ShortcutKeys, this.ShortcutKeyDisplayString),
                                helper.TextRectangle, textColor, this.Font, rtl ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleRight));
                        }
                    }

                    if (this.HasDropDownItems)
                    {
                        ArrowDirection direction = rtl ? ArrowDirection.Left : ArrowDirection.Right;
                        Color arrowColor = (this.Selected || this.Pressed) ? SystemColors.HighlightText : SystemColors.MenuText;
                        // A disabled item's arrow is always ControlDark, overriding the selection
                        // colour chosen on the line above.
                        arrowColor = this.Enabled ? arrowColor : SystemColors.ControlDark;
                        renderer.DrawArrow(new ToolStripArrowRenderEventArgs(g, this, helper.ArrowRectangle, arrowColor, direction));
                    }

                    if (helper.PaintImage && (this.DisplayStyle & ToolStripItemDisplayStyle.Image) == ToolStripItemDisplayStyle.Image && this.Image != null)
                    {
                        renderer.DrawItemImage(new ToolStripItemImageRenderEventArgs(g, this, helper.ImageRectangle));
                    }
                }
                else
                {
                    // Outside menu layout only text and image are drawn: text uses the layout's
                    // own TextFormat alignment, with no check, shortcut or arrow.
                    if ((this.DisplayStyle & ToolStripItemDisplayStyle.Text) == ToolStripItemDisplayStyle.Text)
                    {
                        renderer.DrawItemText(new ToolStripItemTextRenderEventArgs(g, this, this.Text, helper.TextRectangle, textColor, this.Font, helper.TextFormat));
                    }

                    if ((this.DisplayStyle & ToolStripItemDisplayStyle.Image) == ToolStripItemDisplayStyle.Image && this.Image != null)
                    {
                        renderer.DrawItemImage(new ToolStripItemImageRenderEventArgs(g, this, helper.ImageRectangle));
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void OnClick(EventArgs e)
        {
            // The Click event is raised only when Exec ran nothing, so a handled command or source
            // suppresses it.
            if (!this.Exec())
            {
                base.OnClick(e);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The finally block makes base disposal run even if Unbind or unwiring throws.
            try
            {
                if (this.command != null)
                {
                    this.command.Unbind(this, this.bindCookie);

                    this.bindCookie = null;
                }

                // Detaching here stops the source and the observable collection from calling into
                // a disposed item.
                this.WireSourceEvents(false);
                this.WireItemsSourceEvents(false);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <inheritdoc />
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // The host is told that the preferred size may have changed, because the item's width
            // depends on its text.
            StripHelper.NotifyHostPreferredSizeChanged(this);
        }

        #region Memebers

        /// <summary>
        /// Subscribe and unsubscribe must be called in pairs around every change of this.source; a
        /// null source makes both do nothing.
        /// </summary>
        private void WireSourceEvents(bool wire)
        {
            if (this.source == null)
            {
                return;
            }

            if (wire)
            {
                this.source.EnabledChanged += this.SourceEnabledChanged;
                this.source.ImageChanged += this.SourceImageChanged;
                this.source.IsCheckedChanged += this.SourceIsCheckedChanged;
                this.source.ShortcutChanged += this.SourceShortcutChanged;
                this.source.TextChanged += this.SourceTextChanged;
            }
            else
            {
                this.source.EnabledChanged -= this.SourceEnabledChanged;
                this.source.ImageChanged -= this.SourceImageChanged;
                this.source.IsCheckedChanged -= this.SourceIsCheckedChanged;
                this.source.ShortcutChanged -= this.SourceShortcutChanged;
                this.source.TextChanged -= this.SourceTextChanged;
            }
        }

        private void WireItemsSourceEvents(bool wire)
        {
            // Only IObservableEnumerable collections are followed; any other enumerable is read
            // once, by CreateItemsCore.
            if (this.itemsSource is IObservableEnumerable collection)
            {
                if (wire)
                {
                    collection.Changed += this.ObservableChanged;
                }
                else
                {
                    collection.Changed -= this.ObservableChanged;
                }
            }
        }

        private void AddItem(ItemSource item)
        {
            var dd = this.DropDown;
            // Create may return null when the predicate rejects the item; then nothing is added.
            var created = StripHelper.Create(item, t => StripHelper.MenuAcceptable(t, false));
            try
            {
                if (created != null)
                {
                    dd.SuspendLayout();
                    try
                    {
                        dd.Items.Add(created);
                    }
                    finally
                    {
                        dd.ResumeLayout();
                    }

                    // Ownership has passed to the drop-down. Nulling the local keeps the finally
                    // block from disposing an added item, while an item whose Add threw is still
                    // disposed.
                    created = null;
                }
            }
            finally
            {
                created?.Dispose();
            }
        }

        private void RemoveItem(ItemSource item)
        {
            var dd = this.DropDown;
            dd.SuspendLayout();
            try
            {
                var items = dd.Items;
                // Linear search for the first child whose IItemSourceConsumer.Source equals the
                // removed item. Only that match is removed and disposed; if nothing matches,
                // nothing changes.
                for (int i = 0, n = items.Count; i < n; i++)
                {
                    var candidate = items[i];
                    if (candidate is IItemSourceConsumer host)
                    {
                        if (host.Source == item)
                        {
                            items.RemoveAt(i);
                            candidate.Dispose();

                            return;
                        }
                    }
                }
            }
            finally
            {
                dd.ResumeLayout();
            }
        }

        private void CreateItemsCore()
        {
            var dd = this.DropDown;
            dd.SuspendLayout();
            try
            {
                var items = dd.Items;
                // The children are copied to an array before disposal, so the loop never walks the
                // live collection while items are being disposed.
                var count = items.Count;
                var array = new ToolStripItem[count];
                items.CopyTo(array, 0);
                for (int i = 0; i < count; i++)
                {
                    array[i].Dispose();
                }


                // Every existing child is disposed and cleared, including ones added through
                // AddChild. Only an IEnumerable<ItemSource> refills the list, with null results
                // from Create dropped; any other value leaves it empty.
                items.Clear();
                if (this.itemsSource is IEnumerable<ItemSource> sources)
                {
                    items.AddRange(sources.Select(i => StripHelper.Create(i, t => StripHelper.MenuAcceptable(t, false))).Where(i => i != null).ToArray());
                }
            }
            finally
            {
                dd.ResumeLayout();
            }
        }

        private bool Exec()
        {
            // Only an enabled item with no drop-down children executes. The return value is the
            // command's or source's Run result, or false when neither is set.
            if (this.Enabled && this.DropDownItems.Count == 0)
            {
                if (this.command == null)
                {
                    return this.source == null ? false : this.source.Run();
                }
                else
                {
                    return this.command.Run(this.CommandParameter);
                }
            }

            return false;
        }

        #endregion

        #region Event handlings

        private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e)
        {
            // Move throws NotSupportedException, and any change type not listed is ignored.
            switch (e.ChangedType)
            {
                case ObservableEnumerableChangedType.Add:
                    // NewItem and OldItem are cast without checks, so anything other than an
                    // ItemSource throws InvalidCastException.
                    this.AddItem((ItemSource)e.NewItem); break;
                case ObservableEnumerableChangedType.Move:
                    throw new NotSupportedException("not yet");
                case ObservableEnumerableChangedType.Remove:
                    this.RemoveItem((ItemSource)e.OldItem); break;
                // Clear rebuilds the whole drop-down from the current collection instead of
                // removing items one by one.
                case ObservableEnumerableChangedType.Clear: this.CreateItemsCore(); break;
            }
        }

        private void SourceEnabledChanged(object sender, EventArgs e)
        {
            // The handlers read this.source rather than sender; that is valid only because
            // WireSourceEvents(false) runs before the field is replaced.
            this.Enabled = this.source.Enabled;
        }

        private void SourceImageChanged(object sender, EventArgs e)
        {
            this.Image = this.source.Image;
        }

        private void SourceIsCheckedChanged(object sender, EventArgs e)
        {
            this.Checked = this.source.IsChecked;
        }

        private void SourceShortcutChanged(object sender, EventArgs e)
        {
            this.ShortcutKeys = this.source.Shortcut;
        }

        private void SourceTextChanged(object sender, EventArgs e)
        {
            this.Text = this.source.Text;
        }

        #endregion

        #region IItemSourceConsumer members

        /// <summary>
        /// Exposes the source through the interface, so a parent's RemoveItem can find this item by
        /// its source.
        /// </summary>
        ItemSource IItemSourceConsumer.Source => this.Source;

        #endregion

        #region IToolStripItem members

        /// <inheritdoc />
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IToolStripItemHost Host { get; set; }

        /// <inheritdoc />
        [DefaultValue(null)]
        public ToolStripItemSizeStrategy SizeStrategy { get; set; }

        /// <inheritdoc />
        bool IToolStripItem.ProcessShortcut(Keys keyData)
        {
            // A disabled item reports the key as unhandled and does not search its sub-items
            // either.
            if (this.Enabled)
            {
                var shortcut = this.ShortcutKeys;
                // Example: with ShortcutKeys set to Ctrl+S, a Ctrl+S press is handled here only if
                // Exec returns true. An item with children always fails Exec, so the search
                // continues into its drop-down items.
                if (shortcut != Keys.None && shortcut == keyData && this.Exec())
                {
                    return true;
                }

                return StripHelper.ProcessShortcut(this.DropDownItems, keyData);
            }

            return false;
        }

        #endregion

        #region IAddChild<ToolStripMenuItem> members

        /// <inheritdoc />
        public void AddChild(ToolStripMenuItem child)
        {
            // Children added here are independent of ItemsSource, and a later CreateItemsCore
            // disposes them.
            this.DropDownItems.Add(child);
        }

        /// <inheritdoc />
        public void AddChild(ToolStripSeparator child)
        {
            this.DropDownItems.Add(child);
        }

        /// <summary>
        /// Non-generic entry point: a menu item or separator is routed to its typed overload. Null
        /// or any other type throws ArgumentOutOfRangeException.
        /// </summary>
        void IAddChild.AddChild(object child)
        {
            if (child is ToolStripMenuItem menuItem)
            {
                this.AddChild(menuItem);
            }
            else if (child is ToolStripSeparator separator)
            {
                this.AddChild(separator);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
