/*
 * Read-only scroll metrics: Index, ItemHeight, Count and Overlapped, all integers.
 */
using System;

namespace Norsavex.Windows.Forms {
    public interface IScrollElementInformation {
        int Index { get; }
        int ItemHeight { get; }
        int Count { get; }
        int Overlapped { get; }
    }
}
