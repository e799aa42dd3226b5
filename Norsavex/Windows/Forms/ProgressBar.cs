using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Shows Value between Min and Max; where the renderer animates, a timer moves the highlight.
    /// </summary>
    [DefaultProperty("Value")]
    [ToolboxItem(true)]
    public class ProgressBar : ControlBase, IProgressBar
    {
        private const int AnimateStep = 8;

        private readonly Timer timer;
        private int min;
        private int max;
        private int value;
        private int animateProgress;

        public ProgressBar()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            max = 100;
            timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                animateProgress = (animateProgress + AnimateStep) % Math.Max(Width * 2, 1);
                Invalidate();
            };
        }

        [DefaultValue(0)]
        public int Min
        {
            get { return min; }
            set
            {
                min = value;
                Invalidate();
            }
        }

        [DefaultValue(100)]
        public int Max
        {
            get { return max; }
            set
            {
                max = value;
                Invalidate();
            }
        }

        [BindingMode(BindingMode.OneWay)]
        [DefaultValue(0)]
        public int Value
        {
            get { return value; }
            set
            {
                int coerced = Math.Max(min, Math.Min(max, value));
                if (this.value == coerced)
                    return;
                this.value = coerced;
                Invalidate();
            }
        }

        public int AnimateProgress
        {
            get { return animateProgress; }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Field; }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            timer.Enabled = WindowsProgressBarRenderer.SupportAnimating;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            timer.Enabled = false;
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            WindowsProgressBarRenderer.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        protected override Size CalculateLayoutSize()
        {
            return new Size(10.EmToPixel(Font), Math.Max(WindowsProgressBarRenderer.DesiredHeight, Font.Height));
        }
    }
}
