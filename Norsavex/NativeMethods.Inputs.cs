namespace Norsavex
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Messages, hooks and window calls used by the input controls (text boxes, date box, drop-down
    /// pop-ups). Without user32 (Mono on Linux) each wrapper does the job through the managed control.
    /// </summary>
    internal static partial class NativeMethods
    {
        public const int EM_GETSEL = 0x00B0;
        public const int EM_SETSEL = 0x00B1;
        public const int EM_SETREADONLY = 0x00CF;
        public const int EM_SETMARGINS = 0x00D3;
        public const int EM_GETLINECOUNT = 0x00BA;
        public const int EM_LINEINDEX = 0x00BB;
        public const int EM_LINEFROMCHAR = 0x00C9;
        public const int EM_EMPTYUNDOBUFFER = 0x00CD;
        public const int EC_LEFTMARGIN = 0x0001;
        public const int EC_RIGHTMARGIN = 0x0002;

        private const int WM_SETFOCUS = 0x0007;

        public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Values returned for WM_NCHITTEST.
        /// </summary>
        public static class NcHitTestResult
        {
            public const int Client = 1;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static explicit operator Rect(Rectangle r)
            {
                return new Rect { left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom };
            }

            public static explicit operator Rectangle(Rect r)
            {
                return Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MouseHookStruct
        {
            public int pt_x;
            public int pt_y;
            public IntPtr hwnd;
            public int wHitTestCode;
            public IntPtr dwExtraInfo;
        }

        /// <summary>
        /// The view of a native month calendar (MCM_GETCURRENTVIEW).
        /// </summary>
        public static class MonthCalendar
        {
            private const int MCM_GETCURRENTVIEW = 0x1000 + 22;

            public enum View
            {
                Month = 0,
                Year = 1,
                Decade = 2,
                Century = 3
            }

            /// <summary>
            /// The managed calendar of Mono shows months only.
            /// </summary>
            public static View GetView(Control calendar)
            {
                if (!HasWin32Api)
                    return View.Month;
                return (View)SendMessageCore(calendar.Handle, MCM_GETCURRENTVIEW, IntPtr.Zero, IntPtr.Zero).ToInt32();
            }
        }

        /// <summary>
        /// Sends the message to the window procedure. Without Win32 the control's window target gets
        /// it directly (WM_SETFOCUS focuses the control, whose pop-up window is then active).
        /// </summary>
        public static IntPtr SendMessage(IWin32Window window, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (HasWin32Api)
                return SendMessageCore(window.Handle, msg, wParam, lParam);

            var control = FromWindow(window);
            if (control == null || control.IsDisposed)
                return IntPtr.Zero;
            if (msg == WM_SETFOCUS)
            {
                control.Focus();
                return IntPtr.Zero;
            }
            var m = Message.Create(control.Handle, msg, wParam, lParam);
            control.WindowTarget.OnMessage(ref m);
            return m.Result;
        }

        /// <summary>
        /// Repaints the frame of the window; without Win32 the frame is drawn in the client area.
        /// </summary>
        public static void InvalidateNonClient(Control control)
        {
            if (!control.IsHandleCreated)
                return;
            if (!HasWin32Api)
            {
                control.Invalidate();
                return;
            }
            // SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED
            SetWindowPosCore2(control.Handle, IntPtr.Zero, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0004 | 0x0010 | 0x0020);
        }

        /// <summary>
        /// The client point packed in a mouse message's lParam (signed words).
        /// </summary>
        public static Point ToPoint(IntPtr lParam)
        {
            int value = unchecked((int)lParam.ToInt64());
            return new Point((short)(value & 0xffff), (short)((value >> 16) & 0xffff));
        }

        public static bool IsCaptured(Control control)
        {
            if (!HasWin32Api)
                return control.Capture;
            return GetCapture() == control.Handle;
        }

        /// <summary>
        /// Without Win32 no hook is installed and a null handle is returned.
        /// </summary>
        public static IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr module, int threadId)
        {
            return HasWin32Api ? SetWindowsHookExCore(idHook, proc, module, threadId) : IntPtr.Zero;
        }

        public static bool UnhookWindowsHookEx(IntPtr hook)
        {
            return HasWin32Api && UnhookWindowsHookExCore(hook);
        }

        public static IntPtr CallNextHookEx(IntPtr hook, int nCode, IntPtr wParam, IntPtr lParam)
        {
            return HasWin32Api ? CallNextHookExCore(hook, nCode, wParam, lParam) : IntPtr.Zero;
        }

        public static int GetCurrentThreadId()
        {
            return HasWin32Api ? GetCurrentThreadIdCore() : 0;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageCore(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPosCore2(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetCapture();

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookExCore(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
        private static extern bool UnhookWindowsHookExCore(IntPtr hhk);

        [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
        private static extern IntPtr CallNextHookExCore(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        private static extern int GetCurrentThreadIdCore();
    }
}
