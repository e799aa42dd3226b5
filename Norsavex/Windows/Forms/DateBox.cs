/*
 * Implements a text box for entering a nullable date, with a drop-down month calendar opened from
 * a button drawn in the non-client frame. Typed text is parsed into Value on each change, while
 * Value set from code or from the calendar rewrites the text as a short date. Two lock flags keep
 * these two paths from feeding each other, and they hold back ValueChanged while the calendar is
 * open. A set of visual state flags, changed through ChangeState, decides when the current
 * renderer repaints the frame and button. The nested calendar pushes every selection into Value
 * and closes with a cookie that tells NotifyClose whether to keep the selection or restore the
 * saved value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;
using Norsavex.Text;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Message = System.Windows.Forms.Message;

namespace Norsavex.Windows.Forms
{
    [DefaultProperty("Value")]
    [DefaultEvent("ValueChanged")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(DateBox), "Images.DateBox.bmp")]
    public class DateBox : TextBoxBase, IDateBox, IDropDownConsumer
    {
        /// <summary>
        /// Used when ActionOnLeave is not set otherwise; Clear empties text that holds no valid
        /// date when focus leaves.
        /// </summary>
        private const DateBoxActionOnLeave ActionOnLeaveDefault =
            DateBoxActionOnLeave.Clear;

        private static readonly TextMargin TextMarginValue =
            new TextMargin(2, 2);

        private static readonly EventKey ValueChangedEventKey =
            new EventKey("ValueChanged");

        /// <summary>
        /// Sentinel close cookie compared by reference: closing with it keeps the calendar's
        /// selection, while any other cookie, null included, restores the value saved when the
        /// calendar opened.
        /// </summary>
        private static readonly object ValueWasSelected =
            new object();

        /// <summary>
        /// Parses typed text on every text change and supplies completion suggestions for partial
        /// input in AutoComplete.
        /// </summary>
        private readonly DateParser parser;

#pragma warning disable CA2213 // Disposable fields should be disposed
        /// <summary>
        /// Set in ShowDropDown and cleared in NotifyClose; key handling, message forwarding and
        /// OnValueChangedInternal test it for null to tell whether the calendar is open.
        /// </summary>
        private DropDownMonthCalendar calendar;
#pragma warning restore CA2213 // Disposable fields should be disposed

        /// <summary>
        /// True while the control itself writes Text, so OnTextChanged does not parse that text
        /// back into Value.
        /// </summary>
        private bool lockTextChanged;
        private IDateBoxRenderer renderer;
        /// <summary>
        /// Combined DateBoxState flags, changed through ChangeState so that each change can trigger
        /// a repaint of the frame.
        /// </summary>
        private DateBoxState state;
        /// <summary>
        /// Value captured when the calendar opens; it is restored on cancel and compared on close
        /// to decide whether ValueChanged is raised.
        /// </summary>
        private DateTime? savedValue;
        private DateTime? value;

        /// <summary>
        /// Set while the calendar is open so the many Value updates made during browsing raise no
        /// ValueChanged; NotifyClose clears it.
        /// </summary>
        private bool lockValueChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateBox" /> class.
        /// </summary>
        public DateBox()
        {
            this.state = DateBoxState.Normal;
            this.parser = new DateParser();
            this.ActionOnLeave = ActionOnLeaveDefault;
            this.UpdateLayoutSize(false);
        }

        [DefaultValue(null)]
        public IDateBoxRenderer Renderer
        {
            get { return this.renderer; }

            set
            {
                // An equal renderer is ignored, which avoids a needless repaint.
                if (Equals(this.renderer, value))
                {
                    return;
                }

                this.renderer = value;
                this.Invalidate();
            }
        }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(null)]
        public DateTime? Value
        {
            get { return this.value; }
            // Setting from code passes sync as true, so the text is rewritten to match; typed
            // changes reach SetValueInternal through OnTextChanged instead and keep the typed
            // text.
            set { this.SetValueInternal(value, true); }
        }

        [DefaultValue(ActionOnLeaveDefault)]
        public DateBoxActionOnLeave ActionOnLeave { get; set; }

        /// <summary>
        /// Hidden from the designer and from serialization; Value is the bound and serialized
        /// property and the text is derived from it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        protected override int DesiredWidthDefault
        {
            get { return 9; }
        }

        protected override bool ShouldChangeReadonlyBackground
        {
            get { return OsHelper.IsWinXp; }
        }

        private IDateBoxRenderer CurrentRenderer
        {
            // A null Renderer falls back to the shared Windows renderer, so painting and button
            // hit tests have a renderer in either case.
            get { return this.Renderer ?? WindowsDateBoxRenderer.Current; }
        }

        protected override EditPreferences CreatePreferences()
        {
            return new EditPreferences(true, true, false, 0, 0);
        }

        [SecurityPermission(SecurityAction.InheritanceDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        [SecurityPermission(SecurityAction.LinkDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        public override bool PreProcessMessage(ref Message msg)
        {
            if (base.PreProcessMessage(ref msg))
            {
                return true;
            }

            // Only while the calendar is open, keyboard messages from WindowMessage.KeyFirst up to
            // 0x0109 go to the calendar instead of the text box, so keys act on the calendar while
            // focus stays in the box.
            if (this.calendar == null || msg.Msg < WindowMessage.KeyFirst ||
                msg.Msg > 0x0109)
            {
                return false;
            }

            // The message is rebuilt with the calendar's handle and delivered straight to its
            // window target; returning true stops the text box from handling it as well.
            IWindowTarget target = this.calendar.WindowTarget;
            Message m = Message.Create(
                this.calendar.Handle, msg.Msg, msg.WParam, msg.LParam);
            target.OnMessage(ref m);
            return true;
        }

        [SecurityPermission(SecurityAction.LinkDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        [SecurityPermission(SecurityAction.InheritanceDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override bool ProcessCmdKey(
            ref Message msg, Keys keyData)
        {
            bool result;
            // ProcessCmdKeyCore reports whether it handled the key; only then is its result
            // returned, otherwise base processing runs.
            return this.ProcessCmdKeyCore(keyData, out result)
                ? result
                : base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Applies the fixed 2-by-2 text margin once the native window exists.
            this.TextMargin = TextMarginValue;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The Disabled visual state covers both a disabled and a read-only box, so this
            // handler and OnIsReadOnlyChanged both recompute it from both properties.
            this.ChangeState(
                DateBoxState.Disabled, !this.Enabled || this.IsReadOnly);
            base.OnEnabledChanged(e);
            // The button and frame live in the non-client area, so it is repainted to show the new
            // state.
            NativeMethods.InvalidateNonClient(this);
        }

        protected override void OnIsReadOnlyChanged()
        {
            this.ChangeState(
                DateBoxState.Disabled, !this.Enabled || this.IsReadOnly);
            base.OnIsReadOnlyChanged();
            NativeMethods.InvalidateNonClient(this);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.ChangeState(DateBoxState.Focused, true);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus closes the calendar without a selection, which restores the saved
            // value. Without Win32 the calendar's pop-up window takes the focus itself, so the
            // calendar closes only when the focus went elsewhere.
            if (NativeMethods.HasWin32Api)
                this.CloseDropDown();
            else
                this.BeginInvoke(new Action(() =>
                {
                    if (this.calendar != null && !this.calendar.ContainsFocus && !this.ContainsFocus)
                        this.CloseDropDown();
                }));
            this.ChangeState(DateBoxState.Focused, false);
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnterImpl(EventArgs e)
        {
            // Mouse-enter carries no location, so the cursor position is read and converted to
            // client coordinates to decide whether the button is hot.
            bool overButton
                = this.CalculateButtonBounds().Contains(
                    this.PointToClient(MousePosition));
            this.ChangeState(DateBoxState.Hot, true);
            this.ChangeState(DateBoxState.ButtonHot, overButton);
            this.Cursor = overButton ? Cursors.Default : Cursors.IBeam;
            base.OnMouseEnterImpl(e);
        }

        protected override void OnMouseMoveImpl(MouseEventArgs e)
        {
            var rect = new Rectangle(Point.Empty, this.Size);
            Point location = e.Location;
            bool overButton = this.CalculateButtonBounds().Contains(location);
            // Hot is recomputed against the control's own rectangle because a move may be reported
            // with the pointer outside the control's bounds.
            this.ChangeState(DateBoxState.Hot, rect.Contains(location));
            this.ChangeState(DateBoxState.ButtonHot, overButton);
            this.Cursor = overButton ? Cursors.Default : Cursors.IBeam;
            base.OnMouseMoveImpl(e);
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            // Focus is taken first, so the box is focused when the calendar opens and a later
            // focus loss closes it.
            if (!this.Focused && this.CanFocus)
            {
                this.Focus();
            }

            // Opens only on a left press over the button of an enabled, writable box, and only
            // when Pressed was not already set, because ChangeState returns false when the flags
            // do not change.
            if (e.Button == MouseButtons.Left && !this.state.IsDisabled &&
                this.state.IsButtonHot && this.ChangeState(
                    DateBoxState.Pressed, true))
            {
                this.ShowDropDown();
            }

            base.OnMouseDownImpl(e);
        }

        protected override void OnMouseUpImpl(MouseEventArgs e)
        {
            this.ChangeState(DateBoxState.Pressed, false);
            base.OnMouseUpImpl(e);
        }

        protected override void OnMouseLeaveImpl(EventArgs e)
        {
            // Both hover flags are cleared in one call, so at most one repaint follows.
            this.ChangeState(DateBoxState.Hot | DateBoxState.ButtonHot, false);
            base.OnMouseLeaveImpl(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Text written by the control itself is skipped; user input is parsed on every change,
            // text that does not parse sets Value to null, and sync false leaves the typed text
            // untouched.
            if (!this.lockTextChanged)
            {
                this.SetValueInternal(
                    this.parser.TryParse(this.Text, out DateTime date) ? date : default(DateTime?),
                    false);
            }

            base.OnTextChanged(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            // A valid date is reformatted as a short date; otherwise ActionOnLeave decides:
            // NoChange tries a completion and keeps the text if none applies, Clear empties the
            // text, and any other value leaves the text as it is.
            if (this.Value != null)
            {
                this.SyncValueText();
            }
            else
            {
                switch (this.ActionOnLeave)
                {
                    case DateBoxActionOnLeave.NoChange:
                        this.AutoComplete();
                        break;
                    case DateBoxActionOnLeave.Clear:
                        // SetTextInternal keeps the parse path from running; Value is already null
                        // here.
                        this.SetTextInternal(string.Empty);
                        break;
                }
            }
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            // ValueChanged handlers are stored in the control's event list under
            // ValueChangedEventKey.
            this.RaiseEvent(ValueChangedEventKey, e);
        }

        [SecurityPermission(SecurityAction.InheritanceDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        [SecurityPermission(SecurityAction.LinkDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WindowMessage.NcCalcSize:
                    this.OnNcCalcSize(ref m);
                    break;
                case WindowMessage.NcHitTest:
                    // Reporting every point as client area sends mouse messages over the frame and
                    // button to the client mouse handlers, which hit-test the button themselves.
                    m.Result = (IntPtr) NativeMethods.NcHitTestResult.Client;
                    break;
                case WindowMessage.NcPaint:
                    // Without a window DC (no Win32) the frame is painted in OnPaint.
                    if (NativeMethods.HasWin32Api)
                        this.OnNcPaint();
                    else
                        base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Client painting goes through the same renderer as the non-client frame.
            this.CurrentRenderer.Render(
                new DrawingContext(e.Graphics, this.ClientRectangle, e.ClipRectangle), this);
        }

        protected override unsafe Rectangle CalculateInputBounds(Rectangle bounds)
        {
            // ExcludeInputArea works in place on a native rectangle, so the bounds are converted,
            // shrunk and converted back.
            var rect = (NativeMethods.Rect) bounds;
            this.ExcludeInputArea(&rect);
            return (Rectangle) rect;
        }

        /// <summary>
        /// Runs when the drop-down closes, with selected true only when the close cookie was
        /// ValueWasSelected.
        /// </summary>
        protected virtual void NotifyClose(bool selected)
        {
            this.ChangeState(DateBoxState.Opened, false);
            DateTime? newValue;

            // The calendar's selection is read and the calendar is disposed; the field is cleared
            // inside the block so the Value assignment below does not touch the closing calendar
            // in OnValueChangedInternal.
            using (this.calendar)
            {
                newValue = selected
                    ? (DateTime?) this.calendar.SelectionStart
                    : this.savedValue;
                this.calendar = null;
            }

            // lockValueChanged is still set here, so this assignment updates the text but raises
            // no event.
            this.Value = newValue;
            this.lockValueChanged = false;

            // One ValueChanged covers a whole calendar session: opening on day A and picking day B
            // raises it once, while Escape restores day A and raises nothing, however far the
            // selection moved while browsing.
            if (this.savedValue != this.Value)
            {
                this.OnValueChangedInternal();
            }
        }

        private unsafe void OnNcPaint()
        {
            // The window rectangle moved to the origin gives window-DC coordinates covering both
            // the frame and the client area.
            var rect =
                new Rectangle(
                    Point.Empty, NativeMethods.GetWindowRect(this).Size);

            using (NativeMethods.DeviceContext dc =
                NativeMethods.GetDeviceContext(this))
            {
                try
                {
                    using (Graphics g = dc.ToGraphics())
                    {
                        // The text line is clipped out so the renderer draws only the frame and
                        // button, not over the edit text.
                        g.SetClip(rect);
                        var inputArea = (NativeMethods.Rect) rect;
                        this.ExcludeInputArea(&inputArea);
                        g.ExcludeClip((Rectangle) inputArea);
                        this.CurrentRenderer.Render(
                            new DrawingContext(g, rect, rect), this);
                    }
                }
                finally
                {
                    // The device context is released even if rendering throws.
                    dc.Release(this);
                }
            }
        }

        /// <summary>
        /// Shrinks the rectangle in place to the text line: centred vertically at font height, 2
        /// pixels in on the left, and short of the button plus 2 pixels on the right. For 100 by 24
        /// bounds, font height 15 and a 17-pixel button: top = (24 - 15) &gt;&gt; 1 = 4, bottom =
        /// 19, left = 2, right = 100 - 19 = 81.
        /// </summary>
        private unsafe void ExcludeInputArea(
            NativeMethods.Rect* rect)
        {
            int textHeight = this.Font.Height;
            rect->top += (rect->bottom - rect->top - textHeight) >> 1;
            rect->bottom = rect->top + textHeight;
            rect->left += 2;
            rect->right -= this.CalculateButtonBounds().Width + 2;
        }

        private bool ProcessCmdKeyCore(Keys keyData, out bool result)
        {
            var e = new KeyEventArgs(keyData);
            if (e.Handled)
            {
                result = e.SuppressKeyPress;
                return e.Handled;
            }

            // Read-only boxes leave every key to base processing.
            if (this.IsReadOnly)
            {
                result = false;
                return false;
            }

            switch (keyData)
            {
                case Keys.Enter:
                case Keys.Escape:
                    // With the calendar open, Enter closes it keeping the selection and Escape
                    // closes it with a null cookie, restoring the saved value; either key is then
                    // consumed.
                    if (this.CloseDropDown(
                        keyData == Keys.Enter ? ValueWasSelected : null))
                    {
                        result = true;
                        return true;
                    }

                    // With no calendar, Enter reformats a valid date or completes partial text,
                    // and result is true only if the text changed, so otherwise ProcessCmdKey
                    // reports the key unprocessed; Escape with no calendar falls through to base
                    // processing.
                    if (keyData == Keys.Enter)
                    {
                        result = this.Value != null
                            ? this.SyncValueText()
                            : this.AutoComplete();
                        return true;
                    }

                    break;
                case Keys.Up | Keys.Alt:
                case Keys.Down | Keys.Alt:
                    // Alt+Down opens a closed calendar and either Alt+arrow closes an open one
                    // with a null cookie, restoring the saved value; Alt+Up on a closed calendar
                    // does nothing but is still consumed.
                    if (this.calendar == null)
                    {
                        if (keyData == (Keys.Down | Keys.Alt))
                        {
                            this.ShowDropDown();
                        }
                    }
                    else
                    {
                        this.CloseDropDown();
                    }

                    result = true;
                    return true;
            }

            result = false;
            return false;
        }

        public event EventHandler ValueChanged
        {
            add { this.AddEventHandler(ValueChangedEventKey, value); }
            remove { this.RemoveEventHandler(ValueChangedEventKey, value); }
        }

        private void OnValueChangedInternal()
        {
            // While the calendar is open it follows Value, and a null Value moves it to today's
            // date.
            if (this.calendar != null)
            {
                this.calendar.SelectionStart = this.Value ?? DateTime.Now.Date;
            }

            if (!this.lockValueChanged)
            {
                this.OnValueChanged(EventArgs.Empty);
            }
        }

        private bool ChangeState(DateBoxState buttonState, bool include)
        {
            // Returns true only when the flags actually change; setting Pressed when it is already
            // set returns false.
            DateBoxState oldState = this.state;

            if (include)
            {
                this.state |= buttonState;
            }
            else
            {
                this.state &= ~buttonState;
            }

            if (oldState == this.state)
            {
                return false;
            }

            this.StateChanged(oldState, this.state);

            return true;
        }

        private void StateChanged(DateBoxState oldState, DateBoxState newState)
        {
            // The XOR leaves just the flags that changed, and the renderer decides whether those
            // affect the frame.
            if (this.CurrentRenderer.ShouldInvalidate(oldState ^ newState))
            {
                NativeMethods.InvalidateNonClient(this);
            }
        }

        private Rectangle CalculateButtonBounds()
        {
            // The renderer places the button within the full control size, in client coordinates.
            var rect = new Rectangle(Point.Empty, this.Size);
            return this.CurrentRenderer.CalculateButtonBounds(rect);
        }

        private void SetValueInternal(DateTime? dateTime, bool sync)
        {
            // Equal values return early, so no event fires; this also ends the round trip when the
            // calendar's SyncValue and OnValueChangedInternal write the same date back and forth.
            if (Equals(this.value, dateTime))
            {
                return;
            }

            this.value = dateTime;

            if (sync)
            {
                // The text is rewritten under the lock so it is not parsed back; a null value
                // clears the text.
                this.lockTextChanged = true;
                try
                {
                    if (this.value.HasValue)
                    {
                        this.SyncValueText();
                    }
                    else
                    {
                        this.SetTextInternal(string.Empty);
                    }
                }
                finally
                {
                    this.lockTextChanged = false;
                }
            }

            // Runs whether or not the text was synced, so typed and coded changes both reach the
            // calendar and the event.
            this.OnValueChangedInternal();
        }

        private void SetTextInternal(string text)
        {
            this.lockTextChanged = true;
            try
            {
                this.Text = text;
            }
            finally
            {
                this.lockTextChanged = false;
            }
        }

        /// <summary>
        /// Returns true only when the text had to change, and false when Value is null or the text
        /// already equals the short date; Enter handling and AutoComplete use this to decide
        /// whether anything happened.
        /// </summary>
        private bool SyncValueText()
        {
            if (!this.Value.HasValue)
            {
                return false;
            }

            // Formatted with the current culture's short date pattern.
            string shortDate = this.Value.Value.ToShortDateString();
            if (this.Text == shortDate)
            {
                return false;
            }

            this.SetTextInternal(shortDate);

            return true;
        }

        /// <summary>
        /// Only for a null Value with non-empty text: when the parser suggests a date, Value is
        /// set, raising ValueChanged unless locked, and the text is rewritten; the result is true
        /// only if the text changed.
        /// </summary>
        private bool AutoComplete()
        {
            if (this.Value.HasValue)
            {
                return false;
            }

            string text = this.Text;

            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            if (this.parser.TryGetSuggest(text, out DateTime suggestion))
            {
                this.SetValueInternal(suggestion, false);
                if (this.SyncValueText())
                {
                    return true;
                }
            }

            return false;
        }

        private void ShowDropDown()
        {
            this.ChangeState(DateBoxState.Opened, true);
            // While the calendar is open, every selection change is pushed into Value, but
            // ValueChanged is held back. The current value is saved in savedValue so that Escape or
            // closing without a selection can restore it.
            this.lockValueChanged = true;
            // The calendar constructor writes its selection into Value at once; the field is still
            // null then and the lock is set, so that write neither raises an event nor is echoed
            // back.
            this.savedValue = this.Value;
            this.calendar = new DropDownMonthCalendar(this);
            this.calendar.DropDown(this);
        }

        /// <summary>
        /// Returns false when no calendar is open, so callers can fall through; otherwise the close
        /// is requested with the given cookie.
        /// </summary>
        private bool CloseDropDown(object cookie = null)
        {
            if (this.calendar == null)
            {
                return false;
            }

            this.calendar.Close(cookie);
            return true;
        }

        DateBoxState IDateBox.State
        {
            get { return this.state; }
        }

        void IDropDownConsumer.NotifyClose(object cookie)
        {
            // The cookie is compared with the sentinel by reference.
            this.NotifyClose(Equals(cookie, ValueWasSelected));
        }

        /// <summary>
        /// Month calendar shown in the drop-down that writes each selection change into
        /// DateBox.Value, adds drag selection with timed month scrolling while the held mouse is
        /// outside it, and closes on a release over a date in month view.
        /// </summary>
        private sealed class DropDownMonthCalendar : MonthCalendar
        {
            /// <summary>
            /// Private message posted by the timer to the calendar's own window, so month scrolling
            /// runs on the UI thread.
            /// </summary>
            private const int ReflectScroll = 9302;
            /// <summary>
            /// Timer period in milliseconds: while scrolling, one month passes every 400 ms.
            /// </summary>
            private const int ScrollMonthTimeout = 400;
            private static readonly DropDownHint ForClassic = DropDownHint.Empty;

            /// <summary>
            /// With visual styles the drop-down gets 1 pixel of padding on each side; the classic
            /// calendar draws its own border on Paint.
            /// </summary>
            private static readonly DropDownHint ForVisualStyles =
                new DropDownHint(null, null, new Padding(1, 1, 1, 1));

            private readonly DateBox dateBox;

#pragma warning disable CA2213 // Disposable fields should be disposed
            private readonly IDropDown dropDown;
#pragma warning restore CA2213 // Disposable fields should be disposed

            private readonly System.Threading.Timer timer;
            /// <summary>
            /// Holds the calendar's handle from Create until Destroy so the timer callback has a
            /// window to post to.
            /// </summary>
            private readonly NativeWindow window;
            private bool scrolling;

            public DropDownMonthCalendar(DateBox dateBox)
            {
                this.dateBox = dateBox;
                this.dropDown = DropDownService.Create(dateBox);
                this.window = new NativeWindow();
                // Created stopped, with due time and period of -1; the Scrolling setter starts and
                // stops it.
                this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerCallback), this.window, -1, -1);
                this.Font = dateBox.Font;
                this.MaxSelectionCount = 1;
                // A null Value starts on the current moment; SyncValue then writes the selection
                // into the DateBox.
                this.SelectionStart = dateBox.Value ?? DateTime.Now;
                this.SyncValue();
            }

            private bool Scrolling
            {
                get { return this.scrolling; }

                set
                {
                    if (this.scrolling == value)
                    {
                        return;
                    }

                    this.scrolling = value;
                    // True fires first after 400 ms and then every 400 ms; false disables the
                    // timer.
                    int time = value ? ScrollMonthTimeout : -1;
                    this.timer.Change(time, time);
                }
            }

            public void DropDown(Control owner)
            {
                this.CreateControl();
                this.dropDown.Show(
                    owner, this,
                    RenderWithVisualStyles ? ForVisualStyles : ForClassic);
            }

            public void Close(object cookie = null)
            {
                this.dropDown.Close(cookie);
            }

            protected override void Dispose(bool disposing)
            {
                try
                {
                    // Base disposal runs even if disposing the timer or drop-down throws.
                    this.timer.Dispose();
                    this.dropDown.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

            protected override void OnDateChanged(DateRangeEventArgs drevent)
            {
                base.OnDateChanged(drevent);
                // Every date change, from clicks, keys, dragging or month scrolling, reaches
                // DateBox.Value at once.
                this.SyncValue();
            }

            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case WindowMessage.Create:
                        base.WndProc(ref m);
                        // The handle is attached after base creation and released before base
                        // destruction, so the wrapper holds it only while the window exists.
                        this.window.AssignHandle(this.Handle);
                        break;
                    case WindowMessage.Destroy:
                        this.window.ReleaseHandle();
                        base.WndProc(ref m);
                        break;
                    case WindowMessage.Paint:
                        base.WndProc(ref m);
                        // Classic style gets a 1-pixel ControlDarkDark border; width and height
                        // drop by one because DrawRectangle draws the right and bottom edges at X
                        // + Width and Y + Height, outside the client area.
                        if (!RenderWithVisualStyles)
                        {
                            using (Graphics graphics =
                                Graphics.FromHwnd(this.Handle))
                            {
                                Rectangle frame = this.ClientRectangle;
                                --frame.Width;
                                --frame.Height;
                                graphics.DrawRectangle(
                                    SystemPens.ControlDarkDark, frame);
                            }
                        }

                        break;
                    case WindowMessage.LeftButtonDown:
                        {
                            Point clientPoint = NativeMethods.ToPoint(m.LParam);
                            MonthCalendar.HitTestInfo hitTestInfo =
                                this.HitTest(clientPoint);
                            switch (hitTestInfo.HitArea)
                            {
                                // Month arrows are handled without base processing: the selection
                                // moves one month, which shows that month and updates the DateBox
                                // through OnDateChanged.
                                case MonthCalendar.HitArea.PrevMonthButton:
                                case MonthCalendar.HitArea.NextMonthButton:
                                    DateTime selectionStart =
                                        this.SelectionStart;
                                    selectionStart =
                                        selectionStart.AddMonths(
                                            hitTestInfo.HitArea ==
                                            MonthCalendar.HitArea
                                                .PrevMonthButton
                                                ? -1
                                                : 1);
                                    this.SelectionStart = selectionStart;
                                    break;
                                default:
                                    // Other areas get default handling; a press on a date in month
                                    // view also captures the mouse so moves and the release keep
                                    // arriving while dragging outside.
                                    base.WndProc(ref m);
                                    if (hitTestInfo.HitArea ==
                                        MonthCalendar.HitArea.Date &&
                                        NativeMethods.MonthCalendar.GetView(
                                            this) ==
                                        NativeMethods.MonthCalendar.View.Month)
                                    {
                                        NativeMethods.SetCapture(this);
                                    }

                                    break;
                            }

                            break;
                        }
                    case WindowMessage.MouseMove:
                        base.WndProc(ref m);
                        // Only when the lowest bit of WParam is set does a date under the pointer
                        // become the selection, and scrolling runs while the pointer is outside
                        // the client area.
                        if (((int) m.WParam & 1) == 1)
                        {
                            Point point =
                                NativeMethods.ToPoint(m.LParam);
                            MonthCalendar.HitTestInfo hitTest =
                                this.HitTest(point);
                            if (hitTest.HitArea ==
                                MonthCalendar.HitArea.Date)
                            {
                                this.SelectionStart = hitTest.Time;
                            }

                            this.Scrolling =
                                !this.ClientRectangle.Contains(point);
                        }

                        break;
                    case WindowMessage.LeftButtonUp:
                        {
                            Point point =
                                NativeMethods.ToPoint(m.LParam);
                            // The release point is hit-tested before base handling, so closing
                            // depends on where the button was released.
                            bool shouldClose =
                                this.ShouldClose(this.HitTest(point));
                            base.WndProc(ref m);
                            // Ends a drag captured in LeftButtonDown and stops the month
                            // scrolling.
                            if (NativeMethods.IsCaptured(this))
                            {
                                NativeMethods.ReleaseCapture();
                                this.Scrolling = false;
                            }

                            if (shouldClose)
                            {
                                // Closing with ValueWasSelected keeps the selection.
                                this.dropDown
                                    .Close(DateBox.ValueWasSelected);
                            }

                            break;
                        }
                    // Timer ticks arrive here on the UI thread through the posted message.
                    case ReflectScroll:
                        this.ScrollMonth();
                        break;
                    default:
                        base.WndProc(ref m);
                        break;
                }
            }

            private void SyncValue()
            {
                this.dateBox.Value = this.SelectionStart;
            }

            private void ScrollMonth()
            {
                // A tick posted before the timer stopped can still arrive, so nothing happens once
                // scrolling has ended.
                if (!this.Scrolling)
                {
                    return;
                }

                Rectangle bounds = this.ClientRectangle;
                Point mousePoint = this.PointToClient(MousePosition);
                if (bounds.Contains(mousePoint))
                {
                    return;
                }

                // Left of or above the calendar goes back a month, right or below goes forward; a
                // point left of and below counts as backward.
                bool backward = mousePoint.X < bounds.X || mousePoint.Y < bounds.Y;
                DateTime selectionStart =
                    this.SelectionStart;
                selectionStart =
                    selectionStart.AddMonths(backward ? -1 : 1);
                this.SelectionStart = selectionStart;
            }

            private bool ShouldClose(
                MonthCalendar.HitTestInfo hitTestInfo)
            {
                bool isMonthViewMode =
                    NativeMethods.MonthCalendar.GetView(this) ==
                    NativeMethods.MonthCalendar.View.Month;
                // Cancel is set unless the hit is a date in month view (both bools evaluated by a
                // non-short-circuit and), so only a date release in month view closes; title or
                // year-view clicks keep it open.
                var cancelEventArgs =
                    new CancelEventArgs(
                        !(hitTestInfo.HitArea == MonthCalendar.HitArea.Date &
                          isMonthViewMode));
                return !cancelEventArgs.Cancel;
            }

            private static bool RenderWithVisualStyles
            {
                get { return Application.RenderWithVisualStyles; }
            }

            private static void TimerCallback(object state)
            {
                // Runs on a thread-pool thread and only posts the message, so the calendar itself
                // is touched on its own thread.
                NativeMethods.PostMessage((IWin32Window)state, ReflectScroll);
            }
        }
    }
}
