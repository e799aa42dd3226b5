/*
 * Scroll axis flags; no member is zero, so default(ScrollTypes) has no name.
 */
using System;

namespace Norsavex.Windows.Forms {
    [Flags]
    public enum ScrollTypes {
        Vertical = 1 << 0,
        Horizontal = 1 << 1,
        Both = Vertical | Horizontal
    }
}
