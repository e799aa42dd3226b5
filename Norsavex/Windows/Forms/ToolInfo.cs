namespace Norsavex.Windows.Forms
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A tool of a ToolTipWindow: the window it belongs to, its id, its flags and its text.
    /// </summary>
    internal sealed class ToolInfo
    {
        public ToolInfo(IntPtr hwnd, IntPtr id, ToolTipFlags flags, string text)
        {
            this.Hwnd = hwnd;
            this.Id = id;
            this.Flags = flags;
            this.Text = text;
        }

        public IntPtr Hwnd { get; private set; }

        public IntPtr Id { get; private set; }

        public ToolTipFlags Flags { get; private set; }

        public string Text { get; private set; }

        internal NativeMethods.ToolInfoNative ToNative()
        {
            return new NativeMethods.ToolInfoNative
            {
                cbSize = Marshal.SizeOf(typeof(NativeMethods.ToolInfoNative)),
                uFlags = (int)this.Flags,
                hwnd = this.Hwnd,
                uId = this.Id,
                lpszText = this.Text
            };
        }
    }
}
