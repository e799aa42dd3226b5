/*
 * Extends TextBoxBase into a single-line or multiline edit box whose height comes from its font,
 * its row count and its border. The setters for IsMultiline, ScrollBars and SizeMode call
 * RecreateHandle and then UpdateLayoutSize, which gets its size from CalculateLayoutSize.
 * CreatePreferences builds the edit and scroll-bar style bits from the current fields. In
 * Expandable mode the height follows the native line count, so it is recomputed once the handle
 * exists and after each OnUpdated. Key handling lets Return reach a multiline box as input instead
 * of passing to the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    [ToolboxItem(true)]
    [DefaultProperty("Text")]
    [DefaultEvent(nameof(TextChanged))]
    [ToolboxBitmap(typeof(TextBox), "Images.TextBox.bmp")]
    public class TextBox : TextBoxBase
    {
        #region Fields

        /// <summary>
        /// The constructor applies these defaults. The DefaultValue attributes on ScrollBars,
        /// SizeMode and DesiredRowCount refer to the same constants, so designer reset and
        /// serialization agree with a newly constructed box.
        /// </summary>
        private const bool IsMultilineDefault = false;
        private const int DesiredRowCountDefault = 3;
        private const ScrollBars ScrollBarsDefault = ScrollBars.None;
        private const TextBoxSizeMode SizeModeDefault = TextBoxSizeMode.Normal;

        /// <summary>
        /// Native edit and window style bits that CreatePreferences ORs into the extra style,
        /// chosen from IsMultiline and ScrollBars.
        /// </summary>
        private const int EsMultiline = 0x0004;
        private const int EsWantReturn = 0x1000;
        private const int WsHScroll = 0x00100000;
        private const int WsVScroll = 0x00200000;

        private bool isMultiline;

        private bool hasBorder;

        private int desiredRowCount;

        private ScrollBars scrollBars;

        private TextBoxSizeMode sizeMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Every field is set before the first UpdateLayoutSize, so the initial size is computed
        /// from a complete state. HasBorderDefault is virtual, so a subclass override already takes
        /// effect here.
        /// </summary>
        public TextBox()
        {
            this.isMultiline = IsMultilineDefault;
            this.hasBorder = HasBorderDefault;
            this.desiredRowCount = DesiredRowCountDefault;
            this.scrollBars = ScrollBarsDefault;
            this.sizeMode = SizeModeDefault;

            UpdateLayoutSize();
        }

        #endregion

        #region Public Properties

        [DefaultValue(ScrollBarsDefault)]
        public ScrollBars ScrollBars
        {
            get { return this.scrollBars; }
            set
            {
                if (this.scrollBars != value)
                {
                    this.scrollBars = value;

                    // The scroll-bar bits belong to the style built in CreatePreferences, so the
                    // handle is rebuilt before the size is recomputed.
                    RecreateHandle();
                    UpdateLayoutSize();
                }
            }
        }

        [DefaultValue(SizeModeDefault)]
        public TextBoxSizeMode SizeMode
        {
            get { return this.sizeMode; }
            set
            {
                if (this.sizeMode != value)
                {
                    this.sizeMode = value;

                    // The handle is rebuilt before relayout because Expandable sizing reads
                    // LineCount, which returns 1 whenever there is no handle.
                    RecreateHandle();
                    UpdateLayoutSize();
                }
            }
        }

        #endregion

        #region Public Methods

        [Norsavex.ComponentModel.BindingMode(Norsavex.ComponentModel.BindingMode.None)]
        [Norsavex.ComponentModel.UpdateMode(Norsavex.ComponentModel.UpdateMode.PropertyChanged)]
        public bool HasBorder
        {
            get { return this.hasBorder; }
            set
            {
                if (this.hasBorder == value)
                {
                    return;
                }

                this.hasBorder = value;

                // Unlike the other style setters this one calls UpdateStyles rather than
                // RecreateHandle. The size is then recomputed because the border enters every
                // CalculateTextBoxHeight call.
                UpdateStyles();
                UpdateLayoutSize();
            }
        }

        [DefaultValue(false)]
        public bool IsMultiline
        {
            get { return this.isMultiline; }
            set
            {
                if (this.isMultiline == value)
                {
                    return;
                }

                this.isMultiline = value;

                RecreateHandle();
                UpdateLayoutSize();
            }
        }

        [DefaultValue(DesiredRowCountDefault)]
        public int DesiredRowCount
        {
            get { return this.desiredRowCount; }
            set
            {
                if (this.desiredRowCount == value)
                {
                    return;
                }

                this.desiredRowCount = value;
                // The row count only feeds the height of a multiline box, so single-line boxes
                // skip relayout but keep the value for a later switch. No range check is made
                // here.
                if (IsMultiline)
                {
                    UpdateLayoutSize();
                }
            }
        }

        [Norsavex.ComponentModel.BindingMode(Norsavex.ComponentModel.BindingMode.TwoWay)]
        [Norsavex.ComponentModel.UpdateMode(Norsavex.ComponentModel.UpdateMode.OnPropertyChanging)]
        public override string Text
        {
            // Overridden only to carry the binding attributes; get and set forward to the base
            // unchanged.
            get { return base.Text; }
            set { base.Text = value; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Virtual default for HasBorder, read once by the constructor; a subclass overrides it to
        /// start borderless.
        /// </summary>
        protected virtual bool HasBorderDefault
        {
            get { return true; }
        }

        #endregion

        #region Private Properties

        private int LineCount
        {
            get
            {
                // Sends EM_GETLINECOUNT only for a multiline box that has a handle. Otherwise it
                // reports 1, so Expandable sizing before handle creation yields a one-row height.
                return (IsMultiline && IsHandleCreated) ?
                    NativeMethods.SendMessage(this, NativeMethods.EM_GETLINECOUNT, IntPtr.Zero, IntPtr.Zero).ToInt32() : 1;
            }
        }

        #endregion

        #region Methods

        public int FirstCharIndexFromLineIndex(int lineIndex = -1)
        {
            // Sends EM_LINEINDEX. The default -1 asks the edit control for the line holding the
            // caret. Without a handle it returns 0 rather than querying.
            return IsHandleCreated ? NativeMethods.SendMessage(this,
                NativeMethods.EM_LINEINDEX, new IntPtr(lineIndex), IntPtr.Zero).ToInt32() : 0;
        }

        public int LineFromCharIndex(int charIndex = -1)
        {
            // Sends EM_LINEFROMCHAR. The default -1 refers to the current selection or caret.
            // Without a handle it returns 0.
            return IsHandleCreated ? NativeMethods.SendMessage(this,
                NativeMethods.EM_LINEFROMCHAR, new IntPtr(charIndex), IntPtr.Zero).ToInt32() : 0;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // The height covers DesiredRowCount rows when the box is multiline and one row
            // otherwise. Both dimensions are then clipped to proposedSize; for example, a proposed
            // height of 15 with a computed 20 yields 15.
            int height = TypeExtensions.CalculateTextBoxHeight(this.Font, IsMultiline ? this.DesiredRowCount : 1, this.HasBorder);
            return new Size(Math.Min(proposedSize.Width, this.DesiredWidthInPixel), Math.Min(proposedSize.Height, height));
        }

        /// <summary>
        /// Raises the <see cref="E:HandleCreated"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // The base runs first so the handle exists. Expandable multiline boxes then relayout,
            // because LineCount reported 1 until now.
            base.OnHandleCreated(e);

            if (IsMultiline && (this.SizeMode == TextBoxSizeMode.Expandable))
            {
                UpdateLayoutSize();
            }
        }

        protected override void OnUpdated()
        {
            base.OnUpdated();

            // In Expandable multiline mode the height is re-derived from the current line count
            // after each update, so the box follows its text.
            if (IsMultiline)
            {
                if (this.SizeMode == TextBoxSizeMode.Expandable)
                {
                    UpdateLayoutSize();
                }
            }
        }

        /// <summary>
        /// 改行コードをキャプチャできるように
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Return counts as an input key only for multiline boxes; for single-line boxes the
            // decision stays with the base.
            return (base.IsInputKey(keyData) || ((keyData == Keys.Return) && IsMultiline));
        }

        protected override EditPreferences CreatePreferences()
        {
            bool isMultiline = this.IsMultiline;

            // Only single-line boxes scroll horizontally as text is typed; multiline boxes wrap.
            bool autoHorizontalScroll = !isMultiline;

            bool multiline = isMultiline;
            // EsWantReturn is always set, and the other bits come from the current state. For
            // example, a multiline box whose ScrollBars enables only the vertical bar gets
            // EsWantReturn | EsMultiline | WsVScroll, which is 0x201004.
            int extraStyle = EsWantReturn;
            ScrollBars scrollBars = this.ScrollBars;

            // 複数行スイッチ
            if (IsMultiline)
            {
                extraStyle |= EsMultiline;
            }

            // スクロールバー
            if (ScrollBarsHelper.EnabledHScroll(scrollBars))
            {
                extraStyle |= WsHScroll;
            }
            if (ScrollBarsHelper.EnabledVScroll(scrollBars))
            {
                extraStyle |= WsVScroll;
            }

            // The first EditPreferences argument is the inverse of HasBorder.
            return new EditPreferences((!this.HasBorder), autoHorizontalScroll, multiline, extraStyle, 0);
        }

        /// <summary>
        /// Enter キーが [OK] ボタンの Click イベントを引き起こさないように処理
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool result;
            // ProcessCmdKeyCore is asked first, and when it reports the key handled its result is
            // returned as is.
            if (ProcessCmdKeyCore(keyData, out result))
            {
                return result;
            }

            if (keyData == Keys.Enter)
            {
                // A multiline box consumes Enter by returning true, so Enter stays in the text. A
                // single-line box passes Enter to the base.
                return ((IsMultiline) || base.ProcessCmdKey(ref msg, keyData));
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override Size CalculateLayoutSize()
        {
            // The width always comes from DesiredWidthInPixel. The height covers LineCount rows in
            // Expandable mode and DesiredRowCount rows in Normal mode. A single-line box gets one
            // row, and only in that case is the extra flag !HasBorder passed.
            if (IsMultiline)
            {
                return new Size(this.DesiredWidthInPixel, (this.SizeMode == TextBoxSizeMode.Expandable) ?
                    TypeExtensions.CalculateTextBoxHeight(this.Font, LineCount, HasBorder) :
                    TypeExtensions.CalculateTextBoxHeight(this.Font, DesiredRowCount, HasBorder));
            }
            else
            {
                return new Size(this.DesiredWidthInPixel,
                    TypeExtensions.CalculateTextBoxHeight(this.Font, 1, HasBorder, !HasBorder));
            }
        }

        #endregion

        #region Implementation

        private bool ProcessCmdKeyCore(Keys keyData, out bool result)
        {
            // Builds a KeyEventArgs from keyData alone. It returns Handled and hands
            // SuppressKeyPress back through result.
            KeyEventArgs eventArgs = new KeyEventArgs(keyData);

            result = eventArgs.SuppressKeyPress;

            return eventArgs.Handled;
        }

        #endregion
    }
}
