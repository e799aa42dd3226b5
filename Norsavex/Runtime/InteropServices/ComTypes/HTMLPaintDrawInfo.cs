using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// HTML_PAINT_DRAW_INFO; the six floats are its HTML_PAINT_XFORM member.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HTMLPaintDrawInfo
    {
        public ComRect Viewport;
        public IntPtr UpdateRegion;
        public float M11;
        public float M12;
        public float M21;
        public float M22;
        public float Dx;
        public float Dy;
    }
}
