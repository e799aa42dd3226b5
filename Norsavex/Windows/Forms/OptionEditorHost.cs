/*
 * Layout field control that shows one content object and requests a fixed desired size, 400 by 300
 * unless changed. CalculateLayoutSize returns DesiredWidth and DesiredHeight. Setting either
 * property to a new value calls UpdateLayoutSize; setting the same value does nothing.
 */
using Norsavex.ComponentModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    internal sealed class OptionEditorHost : ControlBase
    {
        public OptionEditorHost()
        {
            desiredWidth = DesiredWidthDefault;
            desiredHeight = DesiredHeightDefault;

            SetStyle(ControlStyles.ContainerControl, true);
            SetStyle(ControlStyles.Selectable, false);
            this.TabStop = false;

            UpdateLayoutSize(false);
        }
        private const int DesiredWidthDefault = 400;
        private const int DesiredHeightDefault = 300;

        private int desiredWidth;
        private int desiredHeight;
        private object? content;

        [DefaultValue(DesiredWidthDefault)]
        public int DesiredWidth
        {
            get { return desiredWidth; }
            set
            {
                if (desiredWidth == value) { return; }
                desiredWidth = value;
                this.UpdateLayoutSize(false);
            }
        }
        [DefaultValue(DesiredHeightDefault)]
        public int DesiredHeight
        {
            get { return desiredHeight; }
            set
            {
                if (desiredHeight == value) { return; }
                desiredHeight = value;
                this.UpdateLayoutSize(false);
            }
        }
        /// <summary>
        /// The binding attributes mark Content as written to the bound source whenever it changes.
        /// </summary>
        [BindingMode(BindingMode.OneWayToSource)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        public object? Content
        {
            get { return content; }
            set
            {
                // Equal content is ignored. Otherwise the old content leaves Controls before the
                // new one is stored and added. Content that is not a Control is kept in the field
                // but never added to Controls, and null just empties the host.
                if (object.Equals(content, value)) { return; }
                RemoveContent();
                content = value;
                AddContent();
            }
        }

        protected override LayoutItemType LayoutItemType => LayoutItemType.Field;

        protected override Size CalculateLayoutSize() { return new Size(desiredWidth, desiredHeight); }

        private void RemoveContent()
        {
            if (content is Control control)
            {
                Controls.Remove(control);
            }
        }
        private void AddContent()
        {
            if (content is Control control)
            {
                Controls.Add(control);
            }
        }
    }
}
