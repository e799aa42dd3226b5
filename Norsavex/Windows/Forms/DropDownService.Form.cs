/*
 * Implements the borderless pop-up window that hosts a drop-down control and closes it when the
 * user clicks elsewhere. Window creation installs a mouse hook for the current thread and window
 * destruction removes it. The hook checks button presses and closes the window when a click lands
 * outside both its client area and the optional rectangle kept open. Loss of application
 * activation also closes it, as does deactivation on platforms without the Win32 API. Every close
 * path ends in OnFormClosed, which releases the service's reference and notifies the consumer.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public sealed partial class DropDownService
    {
        private sealed class Form : System.Windows.Forms.Form
        {
            private const Int32 WM_CREATE = 0x0001;
            private const Int32 WM_DESTROY = 0x0002;
            private const Int32 WM_ACTIVATEAPP = 0x001C;
            private const Int32 WM_MOUSEACTIVATE = 0x0021;
            private const Int32 WM_NCLBUTTONDOWN = 0x00A1;
            private const Int32 WM_NCLBUTTONDBLCLK = 0x00A3;
            private const Int32 WM_NCRBUTTONDOWN = 0x00A4;
            private const Int32 WM_NCRBUTTONDBLCLK = 0x00A6;
            private const Int32 WM_NCMBUTTONDOWN = 0x00A7;
            private const Int32 WM_NCMBUTTONDBLCLK = 0x00A9;
            private const Int32 WM_LBUTTONDOWN = 0x0201;
            private const Int32 WM_LBUTTONDBLCLK = 0x0203;
            private const Int32 WM_RBUTTONDOWN = 0x0204;
            private const Int32 WM_RBUTTONDBLCLK = 0x0206;
            private const Int32 WM_MBUTTONDOWN = 0x0207;
            private const Int32 WM_MBUTTONDBLCLK = 0x0209;

            private const Int32 WH_MOUSE = 7;

            private const Int32 WS_CHILD = 0x40000000;
            private const Int32 WS_POPUP = unchecked((Int32)0x80000000);
            private const Int32 WS_CLIPSIBLINGS = 0x04000000;
            private const Int32 WS_CLIPCHILDREN = 0x02000000;
            private const Int32 WS_EX_CONTROLPARENT = 0x00010000;
            private const Int32 WS_EX_TOOLWINDOW = 0x00000080;
            private const Int32 CS_DROPSHADOW = 0x00020000;

            private static readonly IntPtr NonZero = new IntPtr(1);

            /// <summary>
            /// Handle of the installed mouse hook; it stays zero before WM_CREATE and when
            /// installation fails, and it is passed back to CallNextHookEx.
            /// </summary>
            private IntPtr hook;
            /// <summary>
            /// Kept in a field so the garbage collector cannot reclaim the delegate while the
            /// native hook still calls through it.
            /// </summary>
            private readonly NativeMethods.HookProc mouseProc;
            private readonly DropDownService service;
            private readonly CreateParams createParams;
            /// <summary>
            /// Screen rectangle in which an outside click does not close the pop-up; null when the
            /// hint does not ask for it.
            /// </summary>
            private readonly Rectangle? noHideRect;

            public Form(Rectangle bounds, DropDownService service, Rectangle? noHideRect)
            {
                mouseProc = new NativeMethods.HookProc(HookProc);
                createParams = CreateParamsInstance(bounds);
                this.noHideRect = noHideRect;
                this.service = service;
                this.FormBorderStyle = FormBorderStyle.None;
            }

            /// <summary>
            /// Falls back to the base parameters while the field is still unassigned, for instance
            /// if the base constructor reads this property.
            /// </summary>
            protected override CreateParams CreateParams { get { return createParams ?? base.CreateParams; } }

            /// <summary>
            /// Without the Win32 mouse hook, a click outside (which activates another window)
            /// closes the pop-up.
            /// </summary>
            protected override void OnDeactivate(EventArgs e)
            {
                base.OnDeactivate(e);
                if (!NativeMethods.HasWin32Api && !IsDisposed) { BeginInvoke(new Action(Close)); }
            }

            /// <summary>
            /// Service Close, outside click and loss of activation all reach the consumer through
            /// here, and leave the service free for the next Show.
            /// </summary>
            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                // Clearing the field before notifying lets the consumer call Show again from
                // inside its close notification.
                service.form = null;
                service.NotifyClose();
            }

            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_CREATE:
                        base.WndProc(ref m);
                        // The hook is installed only after the base handler has created the
                        // window, and it sees mouse messages for every window on this thread, not
                        // only the pop-up.
                        hook = NativeMethods.SetWindowsHookEx(WH_MOUSE, mouseProc, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
                        return;
                    case WM_DESTROY:
                        // A zero handle means no hook was installed, so there is nothing to
                        // remove.
                        if (hook != IntPtr.Zero) { NativeMethods.UnhookWindowsHookEx(hook); }
                        base.WndProc(ref m);
                        return;
                    case WM_ACTIVATEAPP:
                        base.WndProc(ref m);
                        // A zero WParam means another application is being activated, so the
                        // pop-up closes when the user switches away.
                        if (m.WParam == IntPtr.Zero) { this.Close(); }
                        return;
                    default:
                        base.WndProc(ref m);
                        return;
                }
            }

            private IntPtr HookProc(Int32 nCode, IntPtr wParam, IntPtr lParam)
            {
                // Negative codes must be passed on untouched, as the hook protocol requires.
                if (nCode < 0) { return NativeMethods.CallNextHookEx(hook, nCode, wParam, lParam); }

                Boolean outside = false;
                switch ((Int32)wParam)
                {
                    // Only button presses and mouse activation are checked; moves, releases and
                    // wheel messages pass through unchanged.
                    case WM_MOUSEACTIVATE:
                    case WM_NCLBUTTONDOWN:
                    case WM_NCLBUTTONDBLCLK:
                    case WM_NCRBUTTONDOWN:
                    case WM_NCRBUTTONDBLCLK:
                    case WM_NCMBUTTONDOWN:
                    case WM_NCMBUTTONDBLCLK:
                    case WM_LBUTTONDOWN:
                    case WM_LBUTTONDBLCLK:
                    case WM_RBUTTONDOWN:
                    case WM_RBUTTONDBLCLK:
                    case WM_MBUTTONDOWN:
                    case WM_MBUTTONDBLCLK:
                        // The hook's point is in screen coordinates; it is converted before the
                        // client-area test and used as is for the no-hide test. Example: with the
                        // client origin at screen (100, 200) and size 150x80, a click at (300,
                        // 210) converts to (200, 10), which is outside, so the pop-up closes
                        // unless the no-hide rectangle contains (300, 210).
                        NativeMethods.MouseHookStruct mouse = (NativeMethods.MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MouseHookStruct));
                        Point sp = new Point(mouse.pt_x, mouse.pt_y);
                        Point cp = PointToClient(sp);
                        outside = !ClientRectangle.Contains(cp);
                        if (outside && noHideRect != null && noHideRect.GetValueOrDefault().Contains(sp))
                        {
                            outside = false;
                        }
                        break;
                }

                try
                {
                    // A nonzero return swallows the outside click so the window under the cursor
                    // never gets it; the finally block closes the pop-up once the return value is
                    // settled.
                    return outside ? NonZero : NativeMethods.CallNextHookEx(hook, nCode, wParam, lParam);
                }
                finally
                {
                    if (outside) { Close(); }
                }
            }

            private static CreateParams CreateParamsInstance(Rectangle rectangle)
            {
                return new CreateParams
                {
                    X = rectangle.X, 
                    Y = rectangle.Y,
                    Width = rectangle.Width, 
                    Height = rectangle.Height,
                    // Without Win32 a parentless child window is never shown, so the pop-up is a
                    // top-level popup window there.
                    Style = (NativeMethods.HasWin32Api ? WS_CHILD : WS_POPUP) | WS_CLIPSIBLINGS | WS_CLIPCHILDREN,
                    ExStyle = WS_EX_CONTROLPARENT | WS_EX_TOOLWINDOW,
                    ClassStyle = CS_DROPSHADOW,
                    Caption = "DropDownService.Form"
                };
            }
        }
    }
}
