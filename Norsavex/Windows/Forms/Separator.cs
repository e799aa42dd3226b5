using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// A horizontal line with an optional title, separating sections of a layout.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxItem(true)]
    public class Separator : ControlBase, ISeparator
    {
        public Separator()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Separator; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateLayoutSize(true);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateLayoutSize(true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            WindowsSeparatorRenderer.Current.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        /// <summary>
        /// One line of the font high; as wide as the title plus two font heights of line.
        /// </summary>
        protected override Size CalculateLayoutSize()
        {
            int height = Font.Height;
            int width = (string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, Font).Width) + height * 2;
            return new Size(width, height);
        }
    }
}
