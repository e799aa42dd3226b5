using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ComPoint
    {
        public int X;
        public int Y;
    }
}
