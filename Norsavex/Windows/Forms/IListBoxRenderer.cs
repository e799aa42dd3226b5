/*
 * Draws a list box background and each ListBoxItem, with per-item ListBoxItemRenderProps.
 */
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IListBoxRenderer {
        void RenderItem(DrawingContext drawingContext, ListBoxItem item, ListBoxItemRenderProps props);

        void RenderBackground(DrawingContext drawingContext);
    }
}
