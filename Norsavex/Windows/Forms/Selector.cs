namespace Norsavex.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Norsavex.ComponentModel;

    /// <summary>
    /// Represents a control that has selection capabilities.
    /// </summary>
    [ToolboxItem(false)]
    public abstract class Selector : ListItemsControl
    {
        /// <summary>
        /// Events are stored by key in the shared handler list, so each event needs its own static
        /// key instance.
        /// </summary>
        private static readonly EventKey SelectedItemIndexChangedEventKey = new EventKey("SelectedItemIndexChanged");
        private static readonly EventKey SelectedItemChangedEventKey = new EventKey("SelectedItemChanged");

        private ListItem current;

        /// <summary>
        /// Occurs when the value of the <see cref="SelectedItemIndex"/> property has changed.
        /// </summary>
        public event EventHandler SelectedItemIndexChanged
        {
            [DebuggerStepThrough]
            add { AddEventHandler(SelectedItemIndexChangedEventKey, value); }
            [DebuggerStepThrough]
            remove { RemoveEventHandler(SelectedItemIndexChangedEventKey, value); }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="SelectedItem"/> property has changed.
        /// </summary>
        public event EventHandler SelectedItemChanged
        {
            [DebuggerStepThrough]
            add { AddEventHandler(SelectedItemChangedEventKey, value); }
            [DebuggerStepThrough]
            remove { RemoveEventHandler(SelectedItemChangedEventKey, value); }
        }

        /// <summary>
        /// Gets or sets the zero-based index of the currently selected item in a <see cref="Selector"/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BindingModeAttribute(BindingMode.TwoWay), UpdateModeAttribute(UpdateMode.Explicit)]
        public int SelectedItemIndex { get { return Connection.Position; } set { Connection.Position = value; } }

        /// <summary>
        /// Gets or sets object that is the currently selected item.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BindingModeAttribute(BindingMode.TwoWay), UpdateModeAttribute(UpdateMode.Explicit)]
        public object SelectedItem { get { return Connection.Current; } set { Connection.Current = value; } }

        /// <summary>
        /// Gets or sets the current list item of the <see cref="Selector"/>.
        /// </summary>
        protected ListItem CurrentListItem
        {
            get
            {
                return this.current;
            }
            set
            {
                // Equal values are ignored, so OnCurrentListItemChanged only runs on a real change
                // and cannot re-enter through the connection writes it makes.
                if (object.Equals(this.current, value)) return;
                var old = this.current;
                this.current = value;
                this.OnCurrentListItemChanged(old, value);
            }
        }

        /// <summary>
        /// Inserts a list-item at the specific index.
        /// </summary>
        /// <param name="index">The zero-based index where a list-item inserted.</param>
        /// <param name="item">A list-item object that its obj property is not null.</param>
        protected override void InsertListItem(int index, ListItem item)
        {
            base.InsertListItem(index, item);
            // Syncs after the base insert so the new item can be found when it matches the already
            // selected object.
            this.SyncCurrentListItem();
        }

        /// <summary>
        /// Removes a list-item from the current list at the specific index.
        /// </summary>
        /// <param name="index">The zero-based index of a list-item to remove.</param>
        /// <param name="item">A list-item object.</param>
        protected override void RemoveListItem(int index, ListItem item)
        {
            // The current item is cleared before the base removal, so selection is reset to -1
            // while the item still exists in the list.
            if (object.Equals(this.current, item))
            {
                this.CurrentListItem = null;
            }
            base.RemoveListItem(index, item);
        }

        /// <summary>
        ///Replaces the list-item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of a list-item to replace.</param>
        /// <param name="old">The list-item to replace.</param>
        /// <param name="new">The new value of the list-item.</param>
        protected override void SetListItem(int index, ListItem old, ListItem @new)
        {
            // Moves the selection to the replacement before the base swap, so the selected object
            // follows the slot rather than being lost.
            if (object.Equals(this.current, old))
            {
                this.CurrentListItem = @new;
            }
            base.SetListItem(index, old, @new);
        }

        /// <summary>
        /// Resets the current list with the array of list-items specified.
        /// </summary>
        /// <param name="arr">An array of List-items specified.</param>
        protected override void ResetListItems(ListItem[] arr)
        {
            base.ResetListItems(arr);
            // A reset replaces every list item, so the current item is looked up again by the
            // selected object.
            this.SyncCurrentListItem();
        }

        protected override void ProcessConnectionCurrentChanged()
        {
            // Raises the event first, then syncs; handlers see the new SelectedItem while
            // CurrentListItem may still be the old one.
            this.OnSelectedItemChanged(EventArgs.Empty);
            this.SyncCurrentListItem();
        }

        protected override void ProcessConnectionPositionChanged()
        {
            this.OnSelectedItemIndexChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Called when the value of the <see cref="CurrentListItem"/> property has changed.
        /// </summary>
        protected virtual void OnCurrentListItemChanged(ListItem old, ListItem @new)
        {
            // A null item clears the selection by position (-1); otherwise it selects by object,
            // which also moves the position.
            if (@new == null)
            {
                this.SelectedItemIndex = -1;
            }
            else
            {
                this.SelectedItem = @new.Obj;
            }
        }

        /// <summary>
        /// Raises the SelectedItemChanged event.
        /// </summary>
        /// <param name="e">An System.EventArgs that contains event data.</param>
        protected virtual void OnSelectedItemChanged(EventArgs e)
        {
            this.RaiseEvent(SelectedItemChangedEventKey, e);
        }

        protected virtual bool ShouldSyncCurrent()
        {
            // Syncing only applies when no items source is set or the connection is bound to that
            // same source; otherwise position and list items may not match.
            return ItemsSource == null || object.Equals(Connection.Source, ItemsSource);
        }

        private void SyncCurrentListItem()
        {
            if (ShouldSyncCurrent())
            {
                int index = SelectedItemIndex;
                ListItem item;
                // Index bounds are checked before Find, so a position of -1 or one past the end
                // yields null without a search.
                this.CurrentListItem = 0 <= index && index < ListItems.Count && ListItems.Find(SelectedItem, out item) ? item : null;
            }
        }

        /// <summary>
        /// Raises the SelectedItemIndexChanged event.
        /// </summary>
        /// <param name="e">An System.EventArgs that contains event data.</param>
        private void OnSelectedItemIndexChanged(EventArgs e)
        {
            this.RaiseEvent(SelectedItemIndexChangedEventKey, e);
        }
    }
}
