namespace Norsavex.Windows.Forms
{
    using System;

    /// <summary>
    /// The TTF_* flags of a tool.
    /// </summary>
    [Flags]
    internal enum ToolTipFlags
    {
        None = 0,
        IdIsHwnd = 0x0001,
        CenterTip = 0x0002,
        Subclass = 0x0010,
        Track = 0x0020,
        Absolute = 0x0080,
        Transparent = 0x0100
    }
}
