/*
 * Bit flags choosing which position parts apply; None is zero.
 */
using System;

namespace Norsavex.Windows.Forms {
    [Flags]
    public enum PositionFlags {
        None,
        Horizontal = 1 << 0,
        Vertical = 1 << 1,
        Both = Horizontal | Vertical,
        ContentOffset = 1 << 2,
        /// <summary>
        /// All is 7, combining both axes and ContentOffset.
        /// </summary>
        All = Horizontal | Vertical | ContentOffset
    }
}
