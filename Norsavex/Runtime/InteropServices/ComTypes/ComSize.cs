using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ComSize
    {
        public int Width;
        public int Height;
    }
}
