namespace Norsavex
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Window, scroll bar, device context and keyboard calls used by the list controls, the scroll
    /// view and the progress overlay. Where user32/gdi32 are missing (Mono on Linux) each wrapper
    /// does the same job through the managed control that owns the handle.
    /// </summary>
    internal static partial class NativeMethods
    {
        public const int WM_NCCALCSIZE = 0x0083;
        public const int WM_NCPAINT = 0x0085;

        public static readonly IntPtr True = new IntPtr(1);

        /// <summary>
        /// Window insert-after handle that puts a window on top of the z order.
        /// </summary>
        public static readonly IntPtr HwndTop = IntPtr.Zero;

        /// <summary>
        /// The desktop: a null handle, whose coordinates are screen coordinates.
        /// </summary>
        public static readonly IWin32Window ScreenWindow = new Win32WindowImpl(IntPtr.Zero);

        /// <summary>
        /// True where the Win32 API is at hand; false under Mono on Linux and macOS.
        /// </summary>
        internal static readonly bool HasWin32Api = Environment.OSVersion.Platform == PlatformID.Win32NT;

        private static readonly Dictionary<Control, ManagedScrollBars> ManagedScrolls = new Dictionary<Control, ManagedScrollBars>();
        private static Control managedCapture;

        public static class Messages
        {
            public const int WindowPositionChanged = 0x0047;
            public const int HScroll = 0x0114;
            public const int VScroll = 0x0115;
            public const int MouseWheel = 0x020A;
            /// <summary>
            /// The message the window framework sends when the mouse enters a control: a
            /// registered message on Windows, the framework's own number under Mono.
            /// </summary>
            public static readonly int MouseEnter = FindMouseEnterMessage();
            public const int MouseLeave = 0x02A3;
        }

        public enum ScrollBarCommand
        {
            LineUp = 0,
            LineDown = 1,
            PageUp = 2,
            PageDown = 3,
            ThumbPosition = 4,
            ThumbTrack = 5,
            Top = 6,
            Bottom = 7,
            EndScroll = 8
        }

        [Flags]
        public enum WindowStyle
        {
            HScroll = 0x00100000,
            VScroll = 0x00200000
        }

        [Flags]
        public enum WindowPositionFlags
        {
            NoSize = 0x0001,
            NoMove = 0x0002,
            NoZOrder = 0x0004,
            NoRedraw = 0x0008,
            NoActivate = 0x0010,
            ShowWindow = 0x0040,
            HideWindow = 0x0080,
            NoOwnerZOrder = 0x0200
        }

        public enum SystemCommand
        {
            Minimize = 0xF020,
            Maximize = 0xF030,
            Restore = 0xF120
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WindowPosition
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public WindowPositionFlags flags;
        }

        /// <summary>
        /// SCROLLINFO. Max is the last content pixel, so a content of 300 pixels gives Max 299.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ScrollInfo
        {
            private const int SifRange = 0x1;
            private const int SifPage = 0x2;
            private const int SifPos = 0x4;
            private const int SifDisableNoScroll = 0x8;
            private const int SifTrackPos = 0x10;
            internal const int SifAll = SifRange | SifPage | SifPos | SifTrackPos;

            private int cbSize;
            private int fMask;
            private int nMin;
            private int nMax;
            private int nPage;
            private int nPos;
            private int nTrackPos;

            /// <summary>
            /// Sets the position only.
            /// </summary>
            public ScrollInfo(int position)
                : this(SifPos, 0, 0, 0, position)
            {
            }

            private ScrollInfo(int mask, int min, int max, int page, int position)
            {
                cbSize = Marshal.SizeOf(typeof(ScrollInfo));
                fMask = mask;
                nMin = min;
                nMax = max;
                nPage = page;
                nPos = position;
                nTrackPos = 0;
            }

            public int Min { get { return nMin; } }

            public int Max { get { return nMax; } }

            public int Page { get { return nPage; } }

            public int Position { get { return nPos; } }

            public int TrackPosition { get { return nTrackPos; } }

            /// <summary>
            /// A bar shows when the content is longer than the page.
            /// </summary>
            public bool HasScroll
            {
                get { return nPage > 0 ? nMax - nMin + 1 > nPage : nMax > nMin; }
            }

            /// <summary>
            /// Range and page for a content of the given length shown in a view of the given
            /// length; an empty content gives an empty range.
            /// </summary>
            public static ScrollInfo Create(int contentLength, int viewLength, bool disableNoScroll)
            {
                int mask = SifRange | SifPage | (disableNoScroll ? SifDisableNoScroll : 0);
                return new ScrollInfo(mask, 0, Math.Max(contentLength - 1, 0), Math.Max(viewLength, 0), 0);
            }

            internal static ScrollInfo ForQuery()
            {
                return new ScrollInfo(SifAll, 0, 0, 0, 0);
            }

            /// <summary>
            /// Applies the parts named by the mask and keeps the position inside the range, as
            /// SetScrollInfo does.
            /// </summary>
            internal ScrollInfo Apply(ScrollInfo value)
            {
                var r = this;
                r.cbSize = cbSize == 0 ? Marshal.SizeOf(typeof(ScrollInfo)) : cbSize;
                if ((value.fMask & SifRange) != 0)
                {
                    r.nMin = value.nMin;
                    r.nMax = value.nMax;
                }
                if ((value.fMask & SifPage) != 0)
                    r.nPage = value.nPage;
                if ((value.fMask & SifPos) != 0)
                    r.nPos = value.nPos;
                r.nPos = Math.Max(r.nMin, Math.Min(r.nPos, Math.Max(r.nMin, r.nMax - Math.Max(r.nPage, 1) + 1)));
                r.fMask = SifAll;
                return r;
            }

            internal ScrollInfo WithTrack(int track)
            {
                var r = this;
                r.nTrackPos = track;
                return r;
            }
        }

        /// <summary>
        /// A window handle for calls that take an IWin32Window, usable from any thread.
        /// </summary>
        public sealed class Win32WindowImpl : IWin32Window
        {
            private readonly IntPtr handle;

            public Win32WindowImpl(IntPtr handle)
            {
                this.handle = handle;
            }

            public IntPtr Handle { get { return handle; } }
        }

        /// <summary>
        /// A device context: a window's (given back with Release) or a memory one made by
        /// CreateCompatible (deleted when disposed).
        /// </summary>
        public sealed class DeviceContext : SafeHandleZeroOrMinusOneIsInvalid
        {
            private readonly bool compatible;

            internal DeviceContext(IntPtr handle, bool compatible)
                : base(true)
            {
                this.compatible = compatible;
                SetHandle(handle);
            }

            public DeviceContext CreateCompatible()
            {
                return new DeviceContext(CreateCompatibleDC(handle), true);
            }

            /// <summary>
            /// Selects an object into the context and returns the one it replaces.
            /// </summary>
            public IntPtr Select(IntPtr gdiObject)
            {
                return SelectObject(handle, gdiObject);
            }

            public void Release(IWin32Window window)
            {
                if (!compatible && !IsInvalid && !IsClosed)
                {
                    ReleaseDC(window == null ? IntPtr.Zero : window.Handle, handle);
                    SetHandleAsInvalid();
                }
            }

            public Graphics ToGraphics()
            {
                return Graphics.FromHdc(handle);
            }

            protected override bool ReleaseHandle()
            {
                return !compatible || DeleteDC(handle);
            }
        }

        public static DeviceContext GetDeviceContext(IWin32Window window)
        {
            return new DeviceContext(GetWindowDC(window == null ? IntPtr.Zero : window.Handle), false);
        }

        public static Rectangle GetWindowRect(IWin32Window window)
        {
            if (!HasWin32Api)
            {
                var control = FromWindow(window);
                if (control == null)
                    return Screen.PrimaryScreen.Bounds;
                return control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
            }

            RectCore rect;
            GetWindowRectCore(window.Handle, out rect);
            return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
        }

        /// <summary>
        /// The client area of the window; without Win32, less the managed scroll bars shown in it.
        /// </summary>
        public static Rectangle GetClientRect(IWin32Window window)
        {
            if (!HasWin32Api)
            {
                var control = FromWindow(window);
                if (control == null)
                    return Rectangle.Empty;
                var r = control.ClientRectangle;
                ManagedScrollBars bars;
                lock (ManagedScrolls)
                    ManagedScrolls.TryGetValue(control, out bars);
                if (bars != null)
                {
                    if (bars.Vertical.Visible)
                        r.Width -= bars.Vertical.Width;
                    if (bars.Horizontal.Visible)
                        r.Height -= bars.Horizontal.Height;
                }
                return r;
            }

            RectCore rect;
            GetClientRectCore(window.Handle, out rect);
            return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
        }

        public static Point MapPoint(IWin32Window from, IWin32Window to, Point point)
        {
            if (!HasWin32Api)
            {
                var source = FromWindow(from);
                var target = FromWindow(to);
                var screen = source == null ? point : source.PointToScreen(point);
                return target == null ? screen : target.PointToClient(screen);
            }

            var p = new PointCore { x = point.X, y = point.Y };
            MapWindowPoints(from == null ? IntPtr.Zero : from.Handle, to == null ? IntPtr.Zero : to.Handle, ref p, 1);
            return new Point(p.x, p.y);
        }

        /// <summary>
        /// Negative when the key is down. Without Win32 only the modifier keys and the mouse
        /// buttons are known.
        /// </summary>
        public static short GetKeyState(int virtualKey)
        {
            if (HasWin32Api)
                return GetKeyStateCore(virtualKey);

            bool down;
            switch ((Keys)virtualKey)
            {
                case Keys.ControlKey: down = (Control.ModifierKeys & Keys.Control) != 0; break;
                case Keys.ShiftKey: down = (Control.ModifierKeys & Keys.Shift) != 0; break;
                case Keys.Menu: down = (Control.ModifierKeys & Keys.Alt) != 0; break;
                case Keys.LButton: down = (Control.MouseButtons & MouseButtons.Left) != 0; break;
                case Keys.RButton: down = (Control.MouseButtons & MouseButtons.Right) != 0; break;
                default: down = false; break;
            }
            return down ? unchecked((short)0x8000) : (short)0;
        }

        public static bool GetKeyboardState(byte[] keyStates)
        {
            if (HasWin32Api)
                return GetKeyboardStateCore(keyStates);

            Array.Clear(keyStates, 0, keyStates.Length);
            if ((Control.ModifierKeys & Keys.Shift) != 0)
                keyStates[(int)Keys.ShiftKey] = 0x80;
            if (Control.IsKeyLocked(Keys.CapsLock))
                keyStates[(int)Keys.CapsLock] = 0x01;
            return true;
        }

        /// <summary>
        /// Without Win32, letters, digits, space and the number pad give their character (US
        /// layout); other keys give none.
        /// </summary>
        public static int ToUnicode(uint virtualKey, int scanCode, byte[] keyStates, char[] buffer, int bufferSize, int flags)
        {
            if (HasWin32Api)
                return ToUnicodeCore(virtualKey, (uint)scanCode, keyStates, buffer, bufferSize, (uint)flags);

            var key = (Keys)virtualKey;
            bool shift = (keyStates[(int)Keys.ShiftKey] & 0x80) != 0;
            char c;
            if (key >= Keys.A && key <= Keys.Z)
                c = (shift ^ (keyStates[(int)Keys.CapsLock] & 1) != 0) ? (char)key : char.ToLowerInvariant((char)key);
            else if (key >= Keys.D0 && key <= Keys.D9 && !shift)
                c = (char)('0' + (key - Keys.D0));
            else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                c = (char)('0' + (key - Keys.NumPad0));
            else if (key == Keys.Space)
                c = ' ';
            else if (key == Keys.OemMinus || key == Keys.Subtract)
                c = '-';
            else if (key == Keys.OemPeriod || key == Keys.Decimal)
                c = '.';
            else if (key == Keys.Oemcomma)
                c = ',';
            else
                return 0;

            buffer[0] = c;
            return 1;
        }

        public static void SetCapture(IWin32Window window)
        {
            if (HasWin32Api)
            {
                SetCaptureCore(window.Handle);
                return;
            }

            managedCapture = FromWindow(window);
            if (managedCapture != null)
                managedCapture.Capture = true;
        }

        public static bool ReleaseCapture()
        {
            if (HasWin32Api)
                return ReleaseCaptureCore();

            var control = managedCapture;
            managedCapture = null;
            if (control != null && !control.IsDisposed)
                control.Capture = false;
            return true;
        }

        /// <summary>
        /// Posts the message to the window's queue; may be called from any thread. Without Win32
        /// the message is handed to the window procedure of the control on its own thread.
        /// </summary>
        public static bool PostMessage(IWin32Window window, int msg, IntPtr? wParam = null, IntPtr? lParam = null)
        {
            if (HasWin32Api)
                return PostMessageCore(window.Handle, msg, wParam ?? IntPtr.Zero, lParam ?? IntPtr.Zero);

            var hwnd = window.Handle;
            var control = Control.FromHandle(hwnd);
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
                return false;

            var message = Message.Create(hwnd, msg, wParam ?? IntPtr.Zero, lParam ?? IntPtr.Zero);
            control.BeginInvoke(new Action(() => DispatchManaged(window as NativeWindow ?? (object)control, message)));
            return true;
        }

        public static bool SetWindowPos(IWin32Window window, IntPtr insertAfter, int x, int y, int width, int height, WindowPositionFlags flags)
        {
            if (HasWin32Api)
                return SetWindowPosCore(window.Handle, insertAfter, x, y, width, height, flags);

            var control = FromWindow(window);
            if (control == null)
                return false;
            if ((flags & WindowPositionFlags.NoMove) == 0)
                control.Location = control.Parent == null ? new Point(x, y) : control.Parent.PointToClient(new Point(x, y));
            if ((flags & WindowPositionFlags.NoSize) == 0)
                control.Size = new Size(width, height);
            if ((flags & WindowPositionFlags.ShowWindow) != 0)
                control.Visible = true;
            if ((flags & WindowPositionFlags.HideWindow) != 0)
                control.Visible = false;
            return true;
        }

        public static bool UpdateLayeredWindow(IWin32Window window, DeviceContext destination, Point location, Size size, DeviceContext source, Point sourceLocation, int colorKey, int opacity, int flags)
        {
            var dst = new PointCore { x = location.X, y = location.Y };
            var sz = new PointCore { x = size.Width, y = size.Height };
            var src = new PointCore { x = sourceLocation.X, y = sourceLocation.Y };
            // BLENDFUNCTION: AC_SRC_OVER, no flags, the constant alpha, AC_SRC_ALPHA.
            int blend = (opacity & 0xFF) << 16 | 1 << 24;
            return UpdateLayeredWindowCore(window.Handle, destination.DangerousGetHandle(), ref dst, ref sz, source.DangerousGetHandle(), ref src, colorKey, ref blend, flags);
        }

        public static bool DeleteObject(IntPtr gdiObject)
        {
            return DeleteObjectCore(gdiObject);
        }

        public static ScrollInfo GetHorizontalScrollInfo(IWin32Window window)
        {
            return GetScrollInfo(window, SbHorz);
        }

        public static ScrollInfo GetVerticalScrollInfo(IWin32Window window)
        {
            return GetScrollInfo(window, SbVert);
        }

        public static void SetHorizontalScrollInfo(IWin32Window window, ref ScrollInfo info)
        {
            SetScrollInfo(window, SbHorz, ref info);
        }

        public static void SetVerticalScrollInfo(IWin32Window window, ref ScrollInfo info)
        {
            SetScrollInfo(window, SbVert, ref info);
        }

        /// <summary>
        /// Moves the client pixels by delta horizontally; the uncovered part is repainted.
        /// </summary>
        public static void ScrollWindowX(IWin32Window window, int delta)
        {
            ScrollWindow(window, delta, 0);
        }

        public static void ScrollWindowY(IWin32Window window, int delta)
        {
            ScrollWindow(window, 0, delta);
        }

        private const int SbHorz = 0;
        private const int SbVert = 1;

        private static ScrollInfo GetScrollInfo(IWin32Window window, int bar)
        {
            if (!HasWin32Api)
                return ManagedScrollBars.Get(window, bar);

            var info = ScrollInfo.ForQuery();
            GetScrollInfoCore(window.Handle, bar, ref info);
            return info;
        }

        private static void SetScrollInfo(IWin32Window window, int bar, ref ScrollInfo info)
        {
            if (!HasWin32Api)
            {
                ManagedScrollBars.Set(window, bar, info);
                return;
            }

            SetScrollInfoCore(window.Handle, bar, ref info, true);
        }

        private static void ScrollWindow(IWin32Window window, int dx, int dy)
        {
            if (!HasWin32Api)
            {
                var control = FromWindow(window);
                if (control != null)
                    control.Invalidate();
                return;
            }

            // SW_INVALIDATE | SW_ERASE | SW_SCROLLCHILDREN
            ScrollWindowExCore(window.Handle, dx, dy, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0x0002 | 0x0004 | 0x0001);
        }

        private static int FindMouseEnterMessage()
        {
            if (HasWin32Api)
                return RegisterWindowMessage("WinFormsMouseEnter");

            var msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            return msg != null && Enum.IsDefined(msg, "WM_MOUSE_ENTER") ? (int)Enum.Parse(msg, "WM_MOUSE_ENTER") : 0x0401;
        }

        private static Control FromWindow(IWin32Window window)
        {
            if (window == null)
                return null;
            return window as Control ?? Control.FromHandle(window.Handle);
        }

        private static void DispatchManaged(object target, Message message)
        {
            var method = (target is Control ? typeof(Control) : typeof(NativeWindow)).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            method.Invoke(target, new object[] { message });
        }

        /// <summary>
        /// Scroll bar state of a window without Win32: kept here and shown by managed scroll bars
        /// placed at the right and bottom edges of the control. Moving them sends the window the
        /// WM_HSCROLL/WM_VSCROLL messages that native bars send.
        /// </summary>
        private sealed class ManagedScrollBars
        {
            private readonly IWin32Window window;
            private readonly Control control;
            private readonly ScrollInfo[] infos = new ScrollInfo[2];
            private bool updating;

            private ManagedScrollBars(IWin32Window window, Control control)
            {
                this.window = window;
                this.control = control;
                Horizontal = new HScrollBar { Visible = false, Cursor = Cursors.Default };
                Vertical = new VScrollBar { Visible = false, Cursor = Cursors.Default };
                Horizontal.Scroll += (s, e) => OnScroll(SbHorz, e);
                Vertical.Scroll += (s, e) => OnScroll(SbVert, e);
                control.Controls.Add(Horizontal);
                control.Controls.Add(Vertical);
                control.Resize += (s, e) => Arrange();
                control.Disposed += (s, e) =>
                {
                    lock (ManagedScrolls)
                        ManagedScrolls.Remove((Control)s);
                };
            }

            public HScrollBar Horizontal { get; private set; }

            public VScrollBar Vertical { get; private set; }

            public static ScrollInfo Get(IWin32Window window, int bar)
            {
                var bars = Find(window, false);
                return bars == null ? default(ScrollInfo) : bars.infos[bar];
            }

            public static void Set(IWin32Window window, int bar, ScrollInfo info)
            {
                var bars = Find(window, true);
                if (bars == null)
                    return;
                bars.infos[bar] = bars.infos[bar].Apply(info);
                bars.Arrange();
            }

            private static ManagedScrollBars Find(IWin32Window window, bool create)
            {
                var control = Control.FromHandle(window.Handle);
                if (control == null)
                    return null;

                ManagedScrollBars bars;
                lock (ManagedScrolls)
                {
                    if (!ManagedScrolls.TryGetValue(control, out bars) && create)
                        ManagedScrolls[control] = bars = new ManagedScrollBars(window, control);
                }
                return bars;
            }

            private void Arrange()
            {
                if (updating)
                    return;
                updating = true;
                try
                {
                    var h = infos[SbHorz];
                    var v = infos[SbVert];
                    var client = control.ClientSize;
                    bool showH = h.HasScroll;
                    bool showV = v.HasScroll;
                    int vw = showV ? SystemInformation.VerticalScrollBarWidth : 0;
                    int hh = showH ? SystemInformation.HorizontalScrollBarHeight : 0;

                    Update(Horizontal, h, showH, new Rectangle(0, client.Height - hh, client.Width - vw, hh));
                    Update(Vertical, v, showV, new Rectangle(client.Width - vw, 0, vw, client.Height - hh));
                }
                finally
                {
                    updating = false;
                }
            }

            private static void Update(ScrollBar scrollBar, ScrollInfo info, bool show, Rectangle bounds)
            {
                if (show)
                {
                    scrollBar.Bounds = bounds;
                    scrollBar.Minimum = info.Min;
                    scrollBar.Maximum = info.Max;
                    scrollBar.LargeChange = Math.Max(info.Page, 1);
                    scrollBar.SmallChange = 4;
                    scrollBar.Value = Math.Max(info.Min, Math.Min(info.Position, info.Max));
                    scrollBar.BringToFront();
                }
                scrollBar.Visible = show;
            }

            private void OnScroll(int bar, ScrollEventArgs e)
            {
                if (updating)
                    return;

                ScrollBarCommand command;
                switch (e.Type)
                {
                    case ScrollEventType.SmallDecrement: command = ScrollBarCommand.LineUp; break;
                    case ScrollEventType.SmallIncrement: command = ScrollBarCommand.LineDown; break;
                    case ScrollEventType.LargeDecrement: command = ScrollBarCommand.PageUp; break;
                    case ScrollEventType.LargeIncrement: command = ScrollBarCommand.PageDown; break;
                    case ScrollEventType.First: command = ScrollBarCommand.Top; break;
                    case ScrollEventType.Last: command = ScrollBarCommand.Bottom; break;
                    case ScrollEventType.EndScroll: return;
                    default: command = ScrollBarCommand.ThumbTrack; break;
                }

                infos[bar] = infos[bar].WithTrack(e.NewValue);
                var message = Message.Create(control.Handle, bar == SbHorz ? Messages.HScroll : Messages.VScroll, new IntPtr((int)command), IntPtr.Zero);
                DispatchManaged(window as NativeWindow ?? (object)control, message);
                // The window decides the position; the bar shows what it decided.
                e.NewValue = Math.Max(infos[bar].Min, Math.Min(infos[bar].Position, infos[bar].Max));
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RectCore
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PointCore
        {
            public int x;
            public int y;
        }

        [DllImport("user32.dll", EntryPoint = "GetKeyState")]
        private static extern short GetKeyStateCore(int nVirtKey);

        [DllImport("user32.dll", EntryPoint = "GetKeyboardState")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetKeyboardStateCore(byte[] lpKeyState);

        [DllImport("user32.dll", EntryPoint = "ToUnicode")]
        private static extern int ToUnicodeCore(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPArray)] char[] pwszBuff, int cchBuff, uint wFlags);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRectCore(IntPtr hWnd, out RectCore lpRect);

        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetClientRectCore(IntPtr hWnd, out RectCore lpRect);

        [DllImport("user32.dll")]
        private static extern int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, ref PointCore lpPoints, int cPoints);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObjectCore(IntPtr hObject);

        [DllImport("user32.dll", EntryPoint = "SetCapture")]
        private static extern IntPtr SetCaptureCore(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ReleaseCaptureCore();

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostMessageCore(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPosCore(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, WindowPositionFlags uFlags);

        [DllImport("user32.dll", EntryPoint = "UpdateLayeredWindow")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UpdateLayeredWindowCore(IntPtr hwnd, IntPtr hdcDst, ref PointCore pptDst, ref PointCore psize, IntPtr hdcSrc, ref PointCore pptSrc, int crKey, ref int pblend, int dwFlags);

        [DllImport("user32.dll", EntryPoint = "GetScrollInfo")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetScrollInfoCore(IntPtr hwnd, int fnBar, ref ScrollInfo lpsi);

        [DllImport("user32.dll", EntryPoint = "SetScrollInfo")]
        private static extern int SetScrollInfoCore(IntPtr hwnd, int fnBar, ref ScrollInfo lpsi, [MarshalAs(UnmanagedType.Bool)] bool fRedraw);

        [DllImport("user32.dll", EntryPoint = "ScrollWindowEx")]
        private static extern int ScrollWindowExCore(IntPtr hWnd, int dx, int dy, IntPtr prcScroll, IntPtr prcClip, IntPtr hrgnUpdate, IntPtr prcUpdate, int flags);
    }
}
