/*
 * Text box used for in-place label editing: Show places and focuses it and takes mouse capture,
 * and every way of leaving it reports back to the owner through EndLabelEdit. Enter commits;
 * Escape, losing focus or a click outside the box rolls back. While AutoCapture is on, capture is
 * taken back whenever it is lost, so clicks outside the box still reach the editor.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;

    public static class LabelEditEvents
    {
        public static readonly EventKey BeforeKey = new EventKey("LabelEditEvents.Before");
        public static readonly EventKey AfterKey = new EventKey("LabelEditEvents.After");
    }

    public sealed class LabelEditInfo
    {
        /// <summary>
        /// CheckDelay is true only once strictly more than 300 ms have passed since the recorded
        /// time, measured against local DateTime.Now.
        /// </summary>
        private static readonly TimeSpan Delay = new TimeSpan(0, 0, 0, 0, 300);
        private readonly object info;
        private readonly DateTime time;

        public LabelEditInfo(object info, DateTime time)
        {
            this.info = info;
            this.time = time;
        }

        public object Info { get { return this.info; } }

        public bool CheckDelay()
        {
            return Delay < DateTime.Now - this.time;
        }
    }

    public sealed class LabelEditor : TextBoxBase
    {
        private const int ES_WANTRETURN = 0x1000;
        private const int WS_BORDER = 0x800000;
        private const int WS_EX_CLIENTEDGE = 0x200;
        private const int WM_CAPTURECHANGED = 0x215;

        /// <summary>
        /// Visual styles choose between the client-edge extended style and the plain border, and
        /// also make Show shift the box.
        /// </summary>
        private static bool Use3DBorder { get { return Application.RenderWithVisualStyles; } }

        private readonly ILabelEditorOwner owner;

        public LabelEditor(ILabelEditorOwner owner)
        {
            this.owner = owner;
            this.AutoCapture = true;
        }

        public bool AutoCapture { get; set; }

        public void Show(string text, Rectangle rect, bool init, bool selectAll = true)
        {
            // With init false the text and bounds stay as they are; the box is only refocused,
            // optionally reselected, and recaptures the mouse.
            if (init)
            {
                this.Text = text;
                if (Use3DBorder)
                {
                    // Example: a rectangle at X 20 with width 100 becomes X 19 with width 101, so
                    // the right edge stays in place.
                    --rect.X;
                    ++rect.Width;
                }
                this.SetBounds(rect.X, rect.Y, rect.Width, rect.Height, BoundsSpecified.All);
            }
            this.Focus();
            if (selectAll)
            {
                this.SelectAll();
            }
            this.Capture = true;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Set after the handle exists, so the margins are cleared each time a handle is
            // created.
            this.TextMargin = new TextMargin(0, 0);
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            base.OnMouseDownImpl(e);
            // Relies on mouse capture to see clicks outside the box; such a click rolls the edit
            // back.
            if (!this.ClientRectangle.Contains(e.Location))
            {
                this.owner.EndLabelEdit(EndLabelEditContext.Rollback);
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.owner.EndLabelEdit(EndLabelEditContext.Rollback);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Enter counts as an input key for this box in addition to whatever the base accepts.
            return base.IsInputKey(keyData) || keyData == Keys.Enter;
        }

        protected override EditPreferences CreatePreferences()
        {
            // ES_WANTRETURN is always set; the border comes from exactly one of the two flags
            // below.
            int dwStyle = ES_WANTRETURN;
            int dwExStyle = 0;
            if (Use3DBorder)
            {
                dwExStyle |= WS_EX_CLIENTEDGE;
            }
            else
            {
                dwStyle |= WS_BORDER;
            }
            return new EditPreferences(true, true, false, dwStyle, dwExStyle);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Both handled keys return true so they go no further; every other key follows the
            // normal handling.
            switch (keyData)
            {
                case Keys.Enter:
                    this.owner.EndLabelEdit(EndLabelEditContext.Commit);
                    return true;
                case Keys.Escape:
                    this.owner.EndLabelEdit(EndLabelEditContext.Rollback);
                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CAPTURECHANGED)
            {
                base.WndProc(ref m);
                // Capture is retaken after the base has processed the change, so the editor keeps
                // receiving mouse input until AutoCapture is turned off.
                if (this.AutoCapture)
                {
                    Norsavex.NativeMethods.SetCapture(this);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
