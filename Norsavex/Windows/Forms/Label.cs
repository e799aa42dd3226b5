using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// A caption drawn by the label renderer; sized to its text.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxItem(true)]
    public class Label : ControlBase, ILabel
    {
        private ContentAlignment alignment;
        private Color? foregroundColor;
        private bool wordWrap;
        private bool? useGdiPlus;

        public Label()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            alignment = ContentAlignment.MiddleLeft;
            Padding = WindowsLabelRenderer.Current.Padding;
        }

        [DefaultValue(ContentAlignment.MiddleLeft)]
        public ContentAlignment Alignment
        {
            get { return alignment; }
            set
            {
                alignment = value;
                Invalidate();
            }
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

        [DefaultValue(null)]
        public bool? UseGdiPlus
        {
            get { return useGdiPlus; }
            set
            {
                useGdiPlus = value;
                UpdateLayoutSize(true);
            }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Caption; }
        }

        LabelState ILabel.State
        {
            get { return Enabled ? LabelState.Normal : LabelState.Disabled; }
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

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            UpdateLayoutSize(true);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            WindowsLabelRenderer.Current.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        protected override Size CalculateLayoutSize()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                return WindowsLabelRenderer.Current.GetPreferredSize(graphics, this, null);
        }
    }
}
