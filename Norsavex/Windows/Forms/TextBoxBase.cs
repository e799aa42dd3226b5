using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Base of the text entry controls. On Windows it is the native EDIT window, shaped by the
    /// preferences its subclass creates. Where no native edit control exists (Mono), a managed text box
    /// placed inside does the editing: its key and clipboard messages pass through this control's
    /// window procedure first, and the frame is drawn here with the text box renderer.
    /// </summary>
    public abstract class TextBoxBase : ControlBase, ITextBox
    {
        private const int ES_CENTER = 0x0001;
        private const int ES_RIGHT = 0x0002;
        private const int ES_MULTILINE = 0x0004;
        private const int ES_PASSWORD = 0x0020;
        private const int ES_AUTOVSCROLL = 0x0040;
        private const int ES_AUTOHSCROLL = 0x0080;
        private const int ES_READONLY = 0x0800;
        private const int ES_WANTRETURN = 0x1000;
        private const int WS_HSCROLL = 0x00100000;
        private const int WS_VSCROLL = 0x00200000;
        private const int WS_EX_CLIENTEDGE = 0x0200;

        private const int WM_SETFOCUS = 0x0007;
        private const int WM_KILLFOCUS = 0x0008;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_CHAR = 0x0102;
        private const int WM_COMMAND = 0x0111;
        private const int WM_REFLECT = 0x2000;
        private const int EN_CHANGE = 0x0300;
        private const int EN_UPDATE = 0x0400;

        private const int BorderWidth = 2;

        /// <summary>
        /// Whether the native EDIT window does the editing; checked at this one spot.
        /// </summary>
        private static readonly bool UseNativeEdit = NativeMethods.HasWin32Api;

        private readonly InnerTextBox inner;

        private int desiredWidth;
        private bool isReadOnly;
        private TextMargin textMargin;
        private TextAlignment textAlignment;
        private TextBoxState state;
        private bool settingText;
        private bool routing;

        protected TextBoxBase()
        {
            desiredWidth = DesiredWidthDefault;
            state = TextBoxState.Normal;
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            if (UseNativeEdit)
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);
            }
            else
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
                // The inner box takes part in tab order in place of this control.
                SetStyle(ControlStyles.Selectable, false);
                inner = new InnerTextBox(this);
                Controls.Add(inner);
            }
        }

        #region Properties

        /// <summary>
        /// Desired width in font heights (em).
        /// </summary>
        public int DesiredWidth
        {
            get { return desiredWidth; }
            set
            {
                if (desiredWidth == value)
                    return;
                desiredWidth = value;
                UpdateLayoutSize();
            }
        }

        [DefaultValue(false)]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (isReadOnly == value)
                    return;
                isReadOnly = value;
                if (inner != null)
                    inner.ReadOnly = value;
                else if (IsHandleCreated)
                    NativeMethods.SendMessage(this, NativeMethods.EM_SETREADONLY, new IntPtr(value ? 1 : 0), IntPtr.Zero);
                if (ShouldChangeReadonlyBackground)
                    BackColor = value ? SystemColors.Control : SystemColors.Window;
                ChangeState(TextBoxState.ReadOnly, value);
                OnIsReadOnlyChanged();
            }
        }

        /// <summary>
        /// Left and right margins of the text inside the box (EM_SETMARGINS).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextMargin TextMargin
        {
            get { return textMargin; }
            set
            {
                textMargin = value;
                if (inner != null)
                    LayoutInner();
                else if (IsHandleCreated)
                    NativeMethods.SendMessage(this, NativeMethods.EM_SETMARGINS,
                        new IntPtr(NativeMethods.EC_LEFTMARGIN | NativeMethods.EC_RIGHTMARGIN), value.ToPointer());
            }
        }

        /// <summary>
        /// The selected characters; an End of -1 selects to the end of the text.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextRange Selection
        {
            get
            {
                if (inner != null)
                    return new TextRange(inner.SelectionStart, inner.SelectionStart + inner.SelectionLength);
                if (!IsHandleCreated)
                    return TextRange.Empty;
                int sel = NativeMethods.SendMessage(this, NativeMethods.EM_GETSEL, IntPtr.Zero, IntPtr.Zero).ToInt32();
                return new TextRange(sel & 0xffff, (sel >> 16) & 0xffff);
            }
            set
            {
                if (inner != null)
                {
                    int length = inner.TextLength;
                    int start = Math.Min(Math.Max(value.Start, 0), length);
                    int end = value.End < 0 ? length : Math.Min(value.End, length);
                    inner.Select(start, Math.Max(end - start, 0));
                }
                else if (IsHandleCreated)
                {
                    NativeMethods.SendMessage(this, NativeMethods.EM_SETSEL, new IntPtr(value.Start), new IntPtr(value.End));
                }
            }
        }

        public override string Text
        {
            get { return inner != null && inner.PasswordChar != '\0' ? inner.Text : base.Text; }
            set
            {
                settingText = true;
                try
                {
                    if (inner != null)
                        inner.Text = value;
                    base.Text = value;
                }
                finally
                {
                    settingText = false;
                }
            }
        }

        /// <summary>
        /// Horizontal placement of the text (ES_LEFT, ES_CENTER, ES_RIGHT).
        /// </summary>
        internal TextAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                if (textAlignment == value)
                    return;
                textAlignment = value;
                if (inner != null)
                    inner.TextAlign = value == TextAlignment.Right ? System.Windows.Forms.HorizontalAlignment.Right :
                        value == TextAlignment.Center ? System.Windows.Forms.HorizontalAlignment.Center : System.Windows.Forms.HorizontalAlignment.Left;
                else if (IsHandleCreated)
                    UpdateStyles();
            }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Field; }
        }

        protected virtual int DesiredWidthDefault
        {
            get { return 15; }
        }

        protected int DesiredWidthInPixel
        {
            get { return desiredWidth.EmToPixel(Font); }
        }

        /// <summary>
        /// Whether a read-only box is drawn on the control colour instead of the window colour.
        /// </summary>
        protected virtual bool ShouldChangeReadonlyBackground
        {
            get { return true; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Subclasses may hide the text (PasswordBox gives null); the window gets the one kept
                // here (without the native edit, a masked box keeps only its mask characters).
                cp.Caption = base.Text ?? string.Empty;
                if (!UseNativeEdit)
                    return cp;

                EditPreferences preferences = CreatePreferences();
                cp.ClassName = "EDIT";
                cp.Style |= preferences.Styles;
                if (preferences.AutoHorizontalScroll)
                    cp.Style |= ES_AUTOHSCROLL;
                if (preferences.AutoVerticalScroll)
                    cp.Style |= ES_AUTOVSCROLL;
                if (isReadOnly)
                    cp.Style |= ES_READONLY;
                if (textAlignment == TextAlignment.Right)
                    cp.Style |= ES_RIGHT;
                else if (textAlignment == TextAlignment.Center)
                    cp.Style |= ES_CENTER;
                cp.ExStyle |= preferences.ExStyles;
                if (!preferences.Borderless)
                    cp.ExStyle |= WS_EX_CLIENTEDGE;
                return cp;
            }
        }

        TextBoxState ITextBox.State
        {
            get { return state; }
        }

        #endregion

        #region Methods

        public void SelectAll()
        {
            Selection = TextRange.All;
        }

        public void ClearUndo()
        {
            if (inner != null)
                inner.ClearUndo();
            else if (IsHandleCreated)
                NativeMethods.SendMessage(this, NativeMethods.EM_EMPTYUNDOBUFFER, IntPtr.Zero, IntPtr.Zero);
        }

        protected virtual EditPreferences CreatePreferences()
        {
            return new EditPreferences(false, true, false, 0, 0);
        }

        protected virtual void OnIsReadOnlyChanged()
        {
        }

        /// <summary>
        /// Called after the text changed and before it is shown (EN_UPDATE).
        /// </summary>
        protected virtual void OnUpdated()
        {
        }

        /// <summary>
        /// The part of the window the text is edited in (without the border); the managed editor is
        /// placed there.
        /// </summary>
        protected virtual Rectangle CalculateInputBounds(Rectangle bounds)
        {
            if (!CreatePreferences().Borderless)
                bounds.Inflate(-BorderWidth, -BorderWidth);
            return bounds;
        }

        protected void OnNcCalcSize(ref Message m)
        {
            base.WndProc(ref m);
        }

        protected override Size CalculateLayoutSize()
        {
            return new Size(DesiredWidthInPixel, TypeExtensions.CalculateTextBoxHeight(Font, 1, !CreatePreferences().Borderless));
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateLayoutSize();
            if (inner != null)
                LayoutInner();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (inner != null)
            {
                inner.Apply(CreatePreferences());
                LayoutInner();
            }
            else if (textMargin != TextMargin.Empty)
            {
                TextMargin = textMargin;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            ChangeState(TextBoxState.Disabled, !Enabled);
            base.OnEnabledChanged(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (inner != null)
                LayoutInner();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            if (inner != null)
                inner.BackColor = BackColor;
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            base.OnMouseDownImpl(e);
            if (inner != null && !inner.Focused && inner.CanFocus)
                inner.Focus();
        }

        protected override void OnMouseEnterImpl(EventArgs e)
        {
            base.OnMouseEnterImpl(e);
            ChangeState(TextBoxState.Hot, true);
        }

        protected override void OnMouseLeaveImpl(EventArgs e)
        {
            base.OnMouseLeaveImpl(e);
            ChangeState(TextBoxState.Hot, false);
        }

        /// <summary>
        /// Runs only without the native edit control, which paints itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var rect = ClientRectangle;
            if (CreatePreferences().Borderless)
                e.Graphics.Clear(BackColor);
            else
                WindowsTextBoxRenderer.RenderBackground(new DrawingContext(e.Graphics, rect, e.ClipRectangle), this);
        }

        protected override void WndProc(ref Message m)
        {
            if (inner != null)
            {
                if (routing)
                {
                    // A message of the inner editor that the subclasses left to the default handling.
                    // Key messages raise this control's key events first, as they would on the
                    // native edit control; a handled key goes no further.
                    routing = false;
                    if ((m.Msg == WM_KEYDOWN || m.Msg == WM_CHAR) && ProcessKeyEventArgs(ref m))
                        return;
                    inner.DefaultWndProc(ref m);
                    return;
                }
                switch (m.Msg)
                {
                    case WM_SETFOCUS:
                        inner.Focus();
                        return;
                    case WM_KILLFOCUS:
                        return;
                }
                base.WndProc(ref m);
                return;
            }

            if (m.Msg == (WM_REFLECT | WM_COMMAND))
            {
                switch ((int)((long)m.WParam >> 16) & 0xffff)
                {
                    case EN_CHANGE:
                        if (!settingText)
                            OnTextChanged(EventArgs.Empty);
                        break;
                    case EN_UPDATE:
                        OnUpdated();
                        break;
                }
                return;
            }
            base.WndProc(ref m);
        }

        #endregion

        #region Implementation

        private void ChangeState(TextBoxState flag, bool include)
        {
            TextBoxState old = state;
            state = include ? (state | flag) : (state & ~flag);
            if (old != state && inner != null && WindowsTextBoxRenderer.ShouldInvalidate(old ^ state))
                Invalidate();
        }

        private void LayoutInner()
        {
            Rectangle bounds = CalculateInputBounds(ClientRectangle);
            bounds.X += textMargin.Left;
            bounds.Width -= textMargin.Left + textMargin.Right;
            if (!inner.Multiline)
            {
                int height = inner.PreferredHeight;
                bounds.Y += Math.Max((bounds.Height - height) / 2, 0);
                bounds.Height = Math.Min(height, bounds.Height);
            }
            inner.Bounds = bounds;
        }

        private void OnInnerTextChanged()
        {
            if (settingText)
                return;
            settingText = true;
            try
            {
                // The window text of a masked box shows only its mask characters, as on screen; an
                // edit that keeps the length leaves them as they are but still changes the text.
                string shown = inner.PasswordChar == '\0' ? inner.Text : new string(inner.PasswordChar, inner.TextLength);
                if (base.Text != shown || inner.PasswordChar == '\0')
                    base.Text = shown;
                else
                    OnTextChanged(EventArgs.Empty);
            }
            finally
            {
                settingText = false;
            }
            OnUpdated();
        }

        private void OnInnerFocusChanged(bool focused)
        {
            ChangeState(TextBoxState.Focused, focused);
            if (focused)
                OnGotFocus(EventArgs.Empty);
            else
                OnLostFocus(EventArgs.Empty);
        }

        /// <summary>
        /// Lets the window procedure of this control (and of its subclasses) see a message of the
        /// inner editor first.
        /// </summary>
        private void Route(ref Message m)
        {
            routing = true;
            try
            {
                WndProc(ref m);
            }
            finally
            {
                routing = false;
            }
        }

        /// <summary>
        /// The managed editor used where the native EDIT window does not exist.
        /// </summary>
        private sealed class InnerTextBox : System.Windows.Forms.TextBox
        {
            private const int EM_REPLACESEL = 0x00C2;
            private const int EM_UNDO = 0x00C7;
            private const int WM_CUT = 0x0300;
            private const int WM_UNDO = 0x0304;

            private readonly TextBoxBase owner;

            public InnerTextBox(TextBoxBase owner)
            {
                this.owner = owner;
                BorderStyle = BorderStyle.None;
                TabIndex = 0;
            }

            /// <summary>
            /// Takes over the styles the native edit control would get.
            /// </summary>
            public void Apply(EditPreferences preferences)
            {
                int styles = preferences.Styles;
                Multiline = (styles & ES_MULTILINE) != 0;
                AcceptsReturn = Multiline && (styles & ES_WANTRETURN) != 0;
                WordWrap = Multiline && !preferences.AutoHorizontalScroll && (styles & WS_HSCROLL) == 0;
                ScrollBars = (styles & WS_HSCROLL) != 0
                    ? ((styles & WS_VSCROLL) != 0 ? System.Windows.Forms.ScrollBars.Both : System.Windows.Forms.ScrollBars.Horizontal)
                    : ((styles & WS_VSCROLL) != 0 ? System.Windows.Forms.ScrollBars.Vertical : System.Windows.Forms.ScrollBars.None);
                PasswordChar = (styles & ES_PASSWORD) != 0 ? '*' : '\0';
                ReadOnly = owner.isReadOnly;
            }

            public void DefaultWndProc(ref Message m)
            {
                base.WndProc(ref m);
            }

            protected override bool IsInputKey(Keys keyData)
            {
                return owner.IsInputKey(keyData) || base.IsInputKey(keyData);
            }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                owner.OnInnerTextChanged();
            }

            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                owner.OnInnerFocusChanged(true);
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                owner.OnInnerFocusChanged(false);
            }

            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_KEYDOWN:
                    case WM_CHAR:
                    case EM_REPLACESEL:
                    case EM_UNDO:
                    case WM_CUT:
                    case WM_CUT + 1:
                    case WM_CUT + 2:
                    case WM_CUT + 3:
                    case WM_UNDO:
                        owner.Route(ref m);
                        return;
                }
                base.WndProc(ref m);
            }
        }

        #endregion
    }
}
