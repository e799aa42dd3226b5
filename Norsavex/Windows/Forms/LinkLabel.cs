using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// A clickable caption drawn as a link; it is a button without a frame.
    /// </summary>
    [DefaultEvent("Click")]
    [DefaultProperty("Text")]
    [ToolboxItem(true)]
    public class LinkLabel : ButtonBase, ILinkLabel
    {
        private ContentAlignment alignment;
        private Color activeColor;
        private Image image;
        private bool wordWrap;

        public LinkLabel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            alignment = ContentAlignment.MiddleLeft;
            activeColor = Color.Red;
            ForeColor = Color.Blue;
            Cursor = Cursors.Hand;
            Padding = WindowsLinkLabelRenderer.Current.Padding;
        }

        public ContentAlignment Alignment
        {
            get { return alignment; }
            set
            {
                alignment = value;
                Invalidate();
            }
        }

        public Color ActiveColor
        {
            get { return activeColor; }
            set
            {
                activeColor = value;
                Invalidate();
            }
        }

        [DefaultValue(null)]
        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                UpdateLayoutSize(true);
            }
        }

        [DefaultValue(false)]
        public bool WordWrap
        {
            get { return wordWrap; }
            set
            {
                wordWrap = value;
                UpdateLayoutSize(true);
            }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Caption; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            WindowsLinkLabelRenderer.Current.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        protected override Size CalculateLayoutSize()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                return WindowsLinkLabelRenderer.Current.GetPreferredSize(graphics, this, null);
        }
    }
}
