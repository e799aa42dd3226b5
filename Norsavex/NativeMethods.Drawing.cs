using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Norsavex
{
    internal static partial class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("uxtheme.dll", EntryPoint = "GetThemeMargins", ExactSpelling = true)]
        private static extern int GetThemeMarginsCore(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, int iPropId, IntPtr prc, out MARGINS pMargins);

        /// <summary>
        /// Margins of the renderer's themed part, measured on the given device context.
        /// </summary>
        public static Padding GetThemeMargins(VisualStyleRenderer renderer, IDeviceContext dc, MarginProperty property)
        {
            IntPtr hdc = dc.GetHdc();
            try {
                MARGINS margins;
                if (GetThemeMarginsCore(renderer.Handle, hdc, renderer.Part, renderer.State, (int) property, IntPtr.Zero, out margins) != 0) {
                    return Padding.Empty;
                }
                return new Padding(margins.cxLeftWidth, margins.cyTopHeight, margins.cxRightWidth, margins.cyBottomHeight);
            }
            finally {
                dc.ReleaseHdc();
            }
        }
    }
}
