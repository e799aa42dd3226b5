using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Norsavex.RCI
{
    /// <summary>
    /// The user32 calls of the application: the low-level keyboard hook of the remote view, the
    /// keyboard state, posting window messages, and the input records of IKeyboardInput. Without
    /// user32 (Mono on Linux) each call throws EntryPointNotFoundException or
    /// DllNotFoundException; the callers on a job's path catch it.
    /// </summary>
    internal static partial class NativeMethods
    {
        public const int WH_KEYBOARD_LL = 13;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Returned from a hook to stop the key from going further.
        /// </summary>
        public static readonly IntPtr True = new IntPtr(1);

        public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct KBDLLHOOKSTRUCT
        {
            public uint vkCode;
            public uint scanCode;
            public uint flags;
            public uint time;
            public UIntPtr dwExtraInfo;
        }

        /// <summary>
        /// One record for SendInput; the union is as large as its largest member, MOUSEINPUT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct INPUT
        {
            public int type;
            public InputUnion u;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct InputUnion
        {
            [FieldOffset(0)]
            public MOUSEINPUT mi;
            [FieldOffset(0)]
            public KEYBDINPUT ki;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public uint dwFlags;
            public uint time;
            public UIntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public UIntPtr dwExtraInfo;
        }

        /// <summary>
        /// A window known only by its handle.
        /// </summary>
        public sealed class Win32WindowImpl : IWin32Window
        {
            public Win32WindowImpl(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Fills 256 bytes, one per virtual key; the high bit is set while the key is down.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        /// <summary>
        /// Posts msg with no parameters to the window's queue; it is handled later in its WndProc.
        /// </summary>
        public static bool PostMessage(IWin32Window window, int msg)
        {
            return PostMessage(window.Handle, msg, IntPtr.Zero, IntPtr.Zero);
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
