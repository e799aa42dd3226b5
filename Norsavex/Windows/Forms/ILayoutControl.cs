using System;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Column and Row give the grid cell; the spans count the cells it covers.
    /// </summary>
    public interface ILayoutControl {
        int Column { get; set; }
        int Row { get; set; }

        int ColumnSpan { get; set; }
        int RowSpan { get; set; }

        /// <summary>
        /// Gets or sets the vertical alignment within the parent.
        /// </summary>
        VerticalAlignment VerticalAlignment { get; set; }

        Visibility Visibility { get; set; }

        /// <summary>
        /// Gets or sets the horizontal alignment within the parent.
        /// </summary>
        HorizontalAlignment HorizontalAlignment { get; set; }

        LayoutItemType LayoutItemType { get; }
        Size LayoutSize { get; }

        /// <summary>
        /// Gets or sets the layout rule.
        /// </summary>
        LayoutRule LayoutRule { get; set; }

        /// <summary>
        /// Gets or sets the layout size strategy.
        /// </summary>
        LayoutSizeStrategy LayoutSizeStrategy { get; set; }

        /// <summary>
        /// The layout calls this to place the control.
        /// </summary>
        void UpdateControlBounds(int x, int y, int width, int height);

        /// <summary>
        /// Raised so the owner can lay out again after LayoutSize changes.
        /// </summary>
        event EventHandler LayoutSizeChanged;
    }

    /// <summary>
    /// Controls register with the owner through AddLayoutControl and leave through
    /// RemoveLayoutControl.
    /// </summary>
    public interface ILayoutOwner {
        Rectangle LayoutBounds { get; }
        ItemGroup LayoutElement { get; }

        void AddLayoutControl(ILayoutControl layoutControl);

        void RemoveLayoutControl(ILayoutControl layoutControl);

        /// <summary>
        /// Updates the size of the layout.
        /// </summary>
        /// <param name="size">The size.</param>
        void UpdateLayoutSize(Size size);
    }
}
