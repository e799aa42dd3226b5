/*
 * Draws a list view: the control background, the header strip and each header, item backgrounds
 * and items, with header and item paddings each computed from a font.
 */
using Norsavex.Drawing;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface IListViewRenderer {
        Color BorderColor { get; }
        int HeaderButtonWidth { get; }

        Padding CalculateHeaderPadding(Font font);

        Padding CalculateItemPadding(Font font);

        /// <summary>
        /// Two separate filters decide which header or item state changes need a repaint.
        /// </summary>
        bool ShouldHeaderInvalidate(ListViewHeaderState changed);
        bool ShouldItemInvalidate(ListViewItemState changed);

        void RenderHeader(DrawingContext drawingContext, IListViewHeader listViewHeader);

        void RenderItem(DrawingContext drawingContext, IListViewItem item, RenderListViewItemProps props);

        void RenderHeaderBackground(DrawingContext drawingContext);

        /// <summary>
        /// An item's background depends on its state, on focus, and on whether selection is hidden.
        /// </summary>
        void RenderItemBackground(DrawingContext drawingContext, ListViewItemState state, bool focused, bool hideSelection);

        void RenderBackground(DrawingContext drawingContext);
    }
}
