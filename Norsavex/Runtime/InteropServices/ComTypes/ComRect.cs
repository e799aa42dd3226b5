using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ComRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
