namespace Norsavex
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Window styles, min/max tracking info and the tooltip calls used by the forms, the layout
    /// and the control base.
    /// </summary>
    internal static partial class NativeMethods
    {
        public const int WS_EX_CONTROLPARENT = 0x00010000;

        private const int ICC_TAB_CLASSES = 0x00000008;

        private static readonly PropertyInfo CreateParamsProperty =
            typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);

        public enum WindowLong
        {
            Style = -16,
            ExStyle = -20
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WinPoint
        {
            public int X;
            public int Y;

            public WinPoint(int x, int y)
            {
                X = x;
                Y = y;
            }

            public static explicit operator WinPoint(Point point)
            {
                return new WinPoint(point.X, point.Y);
            }
        }

        /// <summary>
        /// MINMAXINFO of WM_GETMINMAXINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MinMaxInfo
        {
            public WinPoint Reserved;
            public WinPoint MaxSize;
            public WinPoint MaxPosition;
            public WinPoint MinTrackSize;
            public WinPoint MaxTrackSize;
        }

        /// <summary>
        /// TTTOOLINFOW up to lParam, the size every common controls version accepts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ToolInfoNative
        {
            public int cbSize;
            public int uFlags;
            public IntPtr hwnd;
            public IntPtr uId;
            public int left;
            public int top;
            public int right;
            public int bottom;
            public IntPtr hinst;
            public string lpszText;
            public IntPtr lParam;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct InitCommonControlsExInfo
        {
            public int dwSize;
            public int dwICC;
        }

        /// <summary>
        /// A window's style or extended style. Without user32 (Mono on Linux) they are read from
        /// the CreateParams the control creates its window with; there a ContainerControl gets
        /// WS_EX_CONTROLPARENT as it does on Windows.
        /// </summary>
        public static IntPtr GetWindowLong(Control control, WindowLong index)
        {
            if (HasWin32Api)
            {
                var handle = new HandleRef(control, control.Handle);
                return IntPtr.Size == 8 ? GetWindowLongPtr64(handle, (int)index) : GetWindowLong32(handle, (int)index);
            }
            var cp = (CreateParams)CreateParamsProperty.GetValue(control, null);
            int value = index == WindowLong.ExStyle
                ? cp.ExStyle | (control is ContainerControl ? WS_EX_CONTROLPARENT : 0)
                : cp.Style;
            return new IntPtr(value);
        }

        /// <summary>
        /// Registers the tooltip window class of the common controls.
        /// </summary>
        public static void InitToolTipControls()
        {
            var icc = new InitCommonControlsExInfo { dwSize = Marshal.SizeOf(typeof(InitCommonControlsExInfo)), dwICC = ICC_TAB_CLASSES };
            InitCommonControlsEx(ref icc);
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendToolTipMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendToolTipMessage(HandleRef hWnd, int msg, IntPtr wParam, ref ToolInfoNative lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern IntPtr GetWindowLong32(HandleRef hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(HandleRef hWnd, int nIndex);

        [DllImport("comctl32.dll")]
        private static extern bool InitCommonControlsEx(ref InitCommonControlsExInfo icc);
    }
}
