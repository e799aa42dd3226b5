using System;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IContentPanelInformation {
        /// <summary>
        /// Gets a value indicating whether the panel can be collapsed or not.
        /// </summary>
        bool CanCollapse { get; }

        /// <summary>
        /// Gets the value of the collapsed size of the panel.
        /// </summary>
        int CollapsedSize { get; }

        /// <summary>
        /// Gets a value indicating the distance to collapse.
        /// </summary>
        int DistanceToCollapse { get; }

        /// <summary>
        /// Gets the minimum size of the panel.
        /// </summary>
        Size MinimumSize { get; }

        /// <summary>
        /// Raised when CollapsedSize changes, so a layout can recompute collapse limits.
        /// </summary>
        event EventHandler CollapsedSizeChanged;

        event EventHandler MinimumSizeChanged;
    }
}
