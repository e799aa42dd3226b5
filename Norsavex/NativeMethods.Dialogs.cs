using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Norsavex
{
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Name of the default printer; a new PrinterSettings starts on it.
        /// </summary>
        internal static string DefaultPrinter
        {
            get { return new PrinterSettings().PrinterName; }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);
    }
}
