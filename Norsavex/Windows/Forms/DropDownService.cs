/*
 * Shows one control at a time in a pop-up placed below an owner control and reports each close to
 * the consumer with an optional cookie. Show builds the placement info and the window,
 * UpdateBounds reapplies the placement while it is open, and Close either closes the window or
 * notifies the consumer at once. The window clears the form field and calls NotifyClose when it
 * closes.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public sealed partial class DropDownService : IDropDown
    {
        private const int HeightLimit = 100;

        private const Int32 WM_SETFOCUS = 0x0007;

        private readonly IDropDownConsumer consumer;

        private Form form;

        private DropDownInfo dropDownInfo;

        /// <summary>
        /// Cookie from the latest Close call, handed to the consumer on close notification.
        /// </summary>
        private Object obj;

        private DropDownService(IDropDownConsumer consumer)
        {
            this.consumer = consumer;
        }

        public static IDropDown Create(IDropDownConsumer consumer)
        {
            return new DropDownService(consumer);
        }

        public static Rectangle CreateDropBounds(Control owner, Point p, Size s, Int32 height)
        {
            Rectangle workingArea = Screen.FromControl(owner).WorkingArea;
            // the rectangle is out of the screen
            if (p.X + s.Width > workingArea.Left + workingArea.Width)
            {
                p.X = (workingArea.Left + workingArea.Width) - s.Width;
            }
            if (p.Y + s.Height > workingArea.Top + workingArea.Height)
            {
                // Example: working area bottom 1080, p.Y 1000, drop height 200 and owner height 25
                // give 1200, so p.Y becomes 775 and the drop ends at 975, just above the owner.
                p.Y -= height + s.Height;
            }
            return new Rectangle(p, s);
        }

        private static Rectangle GetRectangle(Control owner, Control control, Point? location, Int32 minimumWidth)
        {
            Rectangle r = NativeMethods.GetWindowRect(owner);
            Point n = new Point(r.Left, r.Bottom);
            // The width constraint is the larger of the owner's width and the minimum width, with
            // unbounded height; a control that echoes the unbounded height back is capped at
            // HeightLimit.
            Size dropsize = control.GetPreferredSize(new Size(Math.Max(r.Width, minimumWidth), Int32.MaxValue));
            if (dropsize.Height == Int32.MaxValue)
            {
                dropsize.Height = HeightLimit;
            }
            // Without a hint location the drop starts at the owner window's bottom-left corner.
            return DropDownService.CreateDropBounds(owner, location ?? n, dropsize, owner.Height);
        }

        private static Rectangle GetWindowBounds(Rectangle rect, Padding padding)
        {
            rect.Width -= padding.Horizontal;
            rect.Height -= padding.Vertical;
            return rect;
        }

        private static Rectangle GetControlBounds(Rectangle rect, Padding padding)
        {
            // Example: bounds 200x100 with padding 2 on every side give a 196x96 window, while the
            // control keeps 200x100 at (-2, -2), so its outer two pixels fall outside the window.
            rect.X = -padding.Left;
            rect.Y = -padding.Top;
            return rect;
        }

        private void NotifyClose()
        {
            consumer.NotifyClose(obj);
        }

        #region IDisposable Members

        ~DropDownService()
        {
            Dispose(false);
        }

        private void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // The using statement disposes the form it captured before the field was cleared;
                // the finalizer path leaves the form alone.
                using (form) { form = null; }
            }
        }

        #endregion

        #region IDropDown Members

        public void Show(Control owner, Control control, DropDownHint hint)
        {
            if (control == null) { throw new ArgumentNullException("control"); }

            // A Show while a pop-up is already open is ignored, including its control and hint.
            if (form == null)
            {
                dropDownInfo = new DropDownInfo(owner, control, hint);
                Rectangle bounds = dropDownInfo.Bounds;
                Padding padding = dropDownInfo.Padding;

                control.Bounds = GetControlBounds(bounds, padding);
                form = new Form(GetWindowBounds(bounds, padding), this, hint.NoHideWhenClickOnOwner ? (Rectangle?)NativeMethods.GetWindowRect(owner) : null);
                form.Controls.Add(control);
                form.Show();

                // The focus message is sent straight to the control's window once the pop-up is
                // visible.
                NativeMethods.SendMessage(control, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public void UpdateBounds()
        {
            if (form != null)
            {
                Rectangle bounds = dropDownInfo.Bounds;
                Padding padding = dropDownInfo.Padding;
                Tools.UpdateControlBounds(dropDownInfo.Drop, GetControlBounds(bounds, padding));
                Tools.UpdateControlBounds(form, GetWindowBounds(bounds, padding));
            }
        }

        public void Close(Object cookie = null)
        {
            obj = cookie;

            if (form == null)
            {
                NotifyClose();
            }
            else
            {
                // Closing runs OnFormClosed, which clears the field and notifies the consumer with
                // the cookie just stored.
                form.Close();
                form = null;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion
    }
}
