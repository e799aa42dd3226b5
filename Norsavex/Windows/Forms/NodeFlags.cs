/*
 * Bit flags describing a node; Default is zero, meaning no flag is set.
 */
using System;

namespace Norsavex.Windows.Forms {
    [Flags]
    public enum NodeFlags {
        Default = 0,
        First = 1 << 0,
        Last = 1 << 1,
        /// <summary>
        /// Bit 2 is skipped, so Focused is 8, not 4.
        /// </summary>
        Focused = 1 << 3,
        OddYOffset = 1 << 4,
        Disabled = 1 << 5,
        Even = 1 << 6,
        LastInParent = 1 << 7
    }
}
