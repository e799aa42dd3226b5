using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Base of the push, check and radio buttons: keeps the <see cref="ButtonState"/> (hot, pressed
    /// by mouse or Space, focused, disabled) up to date and clicks on a mouse release over the
    /// button or on a Space release.
    /// </summary>
    public abstract class ButtonBase : ControlBase, IButton, IAppearancable
    {
        private ButtonState state;
        private Size? textSize;

        protected ButtonBase()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.StandardClick, true);
            SetStyle(ControlStyles.StandardDoubleClick, false);
            state = ButtonState.Normal;
        }

        public ButtonState State
        {
            get { return state; }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.OptionButton; }
        }

        /// <summary>
        /// Size of the text in the current font (empty without text).
        /// </summary>
        protected Size TextSize
        {
            get
            {
                if (textSize == null)
                    textSize = string.IsNullOrEmpty(Text) ? Size.Empty
                        : TextRenderer.MeasureText(Text, Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                return textSize.Value;
            }
        }

        /// <summary>
        /// Called after the state changed; the default repaints.
        /// </summary>
        protected virtual void StateChanged(ButtonState old, ButtonState @new)
        {
            Invalidate();
        }

        protected void ChangeState(ButtonState flag, bool include)
        {
            ButtonState old = state;
            state = include ? (state | flag) : (state & ~flag);
            if (old != state)
                StateChanged(old, state);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            textSize = null;
            base.OnTextChanged(e);
            UpdateLayoutSize();
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            textSize = null;
            base.OnFontChanged(e);
            UpdateLayoutSize();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            ChangeState(ButtonState.Disabled, !Enabled);
            if (!Enabled)
                ChangeState(ButtonState.MousePressed | ButtonState.KeyPressed | ButtonState.Hot, false);
            base.OnEnabledChanged(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            ChangeState(ButtonState.Focused, true);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            ChangeState(ButtonState.Focused | ButtonState.KeyPressed, false);
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnterImpl(EventArgs e)
        {
            ChangeState(ButtonState.Hot, true);
            base.OnMouseEnterImpl(e);
        }

        protected override void OnMouseLeaveImpl(EventArgs e)
        {
            ChangeState(ButtonState.Hot, false);
            base.OnMouseLeaveImpl(e);
        }

        protected override void OnMouseMoveImpl(MouseEventArgs e)
        {
            if (state.IsMousePressed)
                ChangeState(ButtonState.Hot, ClientRectangle.Contains(e.Location));
            base.OnMouseMoveImpl(e);
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (CanSelect && !Focused)
                    Focus();
                ChangeState(ButtonState.MousePressed | ButtonState.Hot, true);
            }
            base.OnMouseDownImpl(e);
        }

        protected override void OnMouseUpImpl(MouseEventArgs e)
        {
            ChangeState(ButtonState.MousePressed, false);
            base.OnMouseUpImpl(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && e.Modifiers == Keys.None)
            {
                ChangeState(ButtonState.KeyPressed, true);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && state.IsKeyPressed)
            {
                ChangeState(ButtonState.KeyPressed, false);
                OnClick(EventArgs.Empty);
                e.Handled = true;
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Takes the font of the current appearance.
        /// </summary>
        private void ApplyAppearance()
        {
            LockUpdateLayoutSize();
            try
            {
                UpdateFont(AppearanceProvider.GetAppearance(this).Font);
            }
            finally
            {
                UnlockUpdateLayoutSize(true);
            }
        }

        Size IButton.TextSize
        {
            get { return TextSize; }
        }

        Image IButton.Image
        {
            get { return null; }
        }

        void IAppearancable.Apply()
        {
            ApplyAppearance();
        }
    }
}
