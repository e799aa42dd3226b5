using System;
using System.Runtime.InteropServices;

namespace Norsavex.RCI
{
    /// <summary>
    /// The user32/kernel32 desktop calls of InputDesktopInvoker (the helper on the Winlogon
    /// desktop). Windows only: nothing on Linux starts that helper.
    /// </summary>
    internal static partial class NativeMethods
    {
        public delegate void WinEventProc(IntPtr hWinEventHook, uint @event, IntPtr hwnd, uint idObject, int idChild, uint idEventThread, uint dwmsEventTime);

        [Flags]
        public enum DesktopAccessRights : uint
        {
            GenericAll = 0x10000000,
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventProc lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

        [DllImport("user32.dll")]
        public static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetThreadDesktop(uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr OpenInputDesktop(uint dwFlags, bool fInherit, DesktopAccessRights dwDesiredAccess);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetThreadDesktop(IntPtr hDesktop);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool CloseDesktop(IntPtr hDesktop);
    }
}
