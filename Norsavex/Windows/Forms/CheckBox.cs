using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Check box with two or three states; a click moves to the next state.
    /// </summary>
    [DefaultEvent("IsCheckedChanged")]
    [DefaultProperty("IsChecked")]
    [ToolboxItem(true)]
    public class CheckBox : ButtonBase, ICheckBox
    {
        private static readonly EventKey CheckStateChangedKey = new EventKey("CheckStateChanged");
        private static readonly EventKey IsCheckedChangedKey = new EventKey("IsCheckedChanged");

        private ThreeState checkState;
        private int? spacing;

        public CheckBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            checkState = ThreeState.False;
        }

        [DefaultValue(false)]
        public bool IsThreeState { get; set; }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(ThreeState.False)]
        public ThreeState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value)
                    return;
                bool wasChecked = IsChecked;
                checkState = value;
                Invalidate();
                RaiseEvent(CheckStateChangedKey, EventArgs.Empty);
                if (wasChecked != IsChecked)
                    RaiseEvent(IsCheckedChangedKey, EventArgs.Empty);
            }
        }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(false)]
        public bool IsChecked
        {
            get { return checkState == ThreeState.True; }
            set { CheckState = value ? ThreeState.True : ThreeState.False; }
        }

        /// <summary>
        /// Room between the glyph and the text; follows the font unless set.
        /// </summary>
        public int Spacing
        {
            get { return spacing ?? Tools.CalculateStateButtonSpacing(Font); }
            set
            {
                spacing = value;
                UpdateLayoutSize();
                Invalidate();
            }
        }

        private ICheckBoxRenderer CurrentRenderer
        {
            get { return WindowsCheckBoxRenderer.Current; }
        }

        public event EventHandler CheckStateChanged
        {
            add { AddEventHandler(CheckStateChangedKey, value); }
            remove { RemoveEventHandler(CheckStateChangedKey, value); }
        }

        public event EventHandler IsCheckedChanged
        {
            add { AddEventHandler(IsCheckedChangedKey, value); }
            remove { RemoveEventHandler(IsCheckedChangedKey, value); }
        }

        protected override void OnClick(EventArgs e)
        {
            if (!State.IsDisabled)
                CheckState = checkState.Next(IsThreeState);
            base.OnClick(e);
        }

        protected override void StateChanged(ButtonState old, ButtonState @new)
        {
            if (CurrentRenderer.ShouldInvalidate(old ^ @new))
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            CurrentRenderer.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        /// <summary>
        /// Glyph, spacing on both sides of the text, and the text.
        /// </summary>
        protected override Size CalculateLayoutSize()
        {
            Size glyph = CurrentRenderer.GlyphSize;
            Size text = TextSize;
            Padding padding = Padding;
            int width = glyph.Width + text.Width + padding.Horizontal + (string.IsNullOrEmpty(Text) ? 0 : Spacing * 2);
            int height = Math.Max(glyph.Height, text.Height) + Spacing + padding.Vertical;
            return new Size(width, height);
        }
    }
}
