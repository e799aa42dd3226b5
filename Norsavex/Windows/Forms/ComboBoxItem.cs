/*
 * Toolbar combo box that mirrors a ComboBoxItemSource. Attaching the source copies its enabled
 * state and width, maps its drop-down style, fills the list and selects the source's selected
 * item. After that, source events refill the list or push the selection in, and a selection change
 * in the box writes back to source.Selected. The syncLocked flag keeps these two directions from
 * triggering each other.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public sealed class ComboBoxItem : ToolStripComboBox, IItemSourceConsumer, IToolStripItem
    {
        /// <summary>
        /// Items, selection and enabled state follow this object only while it is set; setting null
        /// leaves the current list as it is.
        /// </summary>
        private ComboBoxItemSource source;
        private bool syncLocked;

        public ComboBoxItem()
        {
        }

        public ComboBoxItem(ComboBoxItemSource source)
        {
            Source = source;
        }

        /// <summary>
        /// The width lives on the hosted ComboBox; without one it reads 0, and setting it only
        /// notifies the host.
        /// </summary>
        public int DesiredWidth
        {
            get
            {
                var c = ComboBox;

                if (c != null)
                {
                    return c.Width;
                }

                return 0;
            }
            set
            {
                if (DesiredWidth != value)
                {
                    var c = ComboBox;

                    if (c != null)
                    {
                        c.Width = value;
                    }

                    StripHelper.NotifyHostPreferredSizeChanged(this);
                }
            }
        }

        [DefaultValue(null)]
        public ComboBoxItemSource Source
        {
            get
            {
                return source;
            }
            set
            {
                if (source == value)
                {
                    return;
                }

                WireSourceEvents(false);

                source = value;

                WireSourceEvents(true);

                if (source != null)
                {
                    Enabled = source.Enabled;
                    DesiredWidth = source.DesiredWidth;
                    // Only DropDown maps to an editable box; every other source value becomes
                    // DropDownList.
                    DropDownStyle = source.DropDownStyle == ComboBoxStyle.DropDown ? System.Windows.Forms.ComboBoxStyle.DropDown : System.Windows.Forms.ComboBoxStyle.DropDownList;
                    // Items are filled before Sync(false) so the source's selected item can be
                    // found among them.
                    FillItemsSource();
                    Sync(false);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                WireSourceEvents(false);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            Sync(true);
        }

        private void WireSourceEvents(bool wire)
        {
            if (source == null)
            {
                return;
            }

            if (wire)
            {
                source.EnabledChanged += SourceEnabledChanged;
                source.ItemsChanged += SourceOnItemsChanged;
                source.SelectedChanged += SourceOnSelectedChanged;
            }
            else
            {
                source.EnabledChanged -= SourceEnabledChanged;
                source.ItemsChanged -= SourceOnItemsChanged;
                source.SelectedChanged -= SourceOnSelectedChanged;
            }
        }

        private void Sync(bool toSource)
        {
            // syncLocked stops the echo: setting SelectedItem raises OnSelectedIndexChanged, which
            // calls Sync(true) while the flag is still set and so returns at once. The same holds
            // for source events raised by writing source.Selected.
            if (syncLocked)
            {
                return;
            }

            if (source == null)
            {
                return;
            }

            syncLocked = true;

            try
            {
                if (toSource)
                {
                    source.Selected = SelectedItem;

                    // The finally block still resets the flag on this early return.
                    return;
                }

                SelectedItem = source.Selected;
            }
            finally
            {
                syncLocked = false;
            }
        }

        private void FillItemsSource()
        {
            Items.Clear();

            // An Items value that is not IEnumerable leaves the list empty.
            var enumerable = source.Items as IEnumerable;

            if (enumerable != null)
            {
                Items.AddRange(enumerable.Cast<Object>().ToArray());
            }
        }

        private void SourceEnabledChanged(object sender, EventArgs e)
        {
            Enabled = source.Enabled;
        }

        private void SourceOnItemsChanged(object sender, EventArgs e)
        {
            FillItemsSource();
        }

        private void SourceOnSelectedChanged(object sender, EventArgs e)
        {
            Sync(false);
        }

        #region IItemSourceConsumer Members

        ItemSource IItemSourceConsumer.Source
        {
            get { return Source; }
        }

        #endregion

        #region IToolStripItem Members

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IToolStripItemHost Host { get; set; }

        [DefaultValue(null)]
        public ToolStripItemSizeStrategy SizeStrategy { get; set; }

        bool IToolStripItem.ProcessShortcut(Keys keyData)
        {
            // Never consumes a key, so shortcuts pass on to other items.
            return false;
        }

        #endregion
    }
}
