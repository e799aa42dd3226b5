using Norsavex.RCI.ApplicationService;
using System;

namespace Norsavex.RCI
{
    /// <summary>
    /// Unit used to show transfer sizes.
    /// </summary>
    public enum ByteUnit
    {
        Byte,
        KByte,
        MByte,
    }
}
