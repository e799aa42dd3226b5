using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// A layout container framed with a caption; the padding leaves room for the caption and frame.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxItem(true)]
    public class GroupBox : ControlContainer, IGroupBox
    {
        private Color? foregroundColor;

        public GroupBox() : base(true)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            Initialize();
            Padding = Tools.CalculateGroupBoxPadding(Font);
        }

        [DefaultValue(null)]
        public Color? ForegroundColor
        {
            get { return foregroundColor; }
            set
            {
                foregroundColor = value;
                Invalidate();
            }
        }

        public int HeaderHeight
        {
            get { return Font.Height; }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Padding = Tools.CalculateGroupBoxPadding(Font);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            WindowsGroupBoxRenderer.Current.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }
    }
}
