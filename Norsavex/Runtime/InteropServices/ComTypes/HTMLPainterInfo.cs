using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// HTML_PAINTER_INFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HTMLPainterInfo
    {
        public int Flags;
        public int ZOrder;
        public Guid DrawObjectIid;
        public ComRect Expand;
    }
}
