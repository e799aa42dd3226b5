/*
 * Draws a list view item glyph into a given rectangle using the caller's foreground colour;
 * GlyphSize reports its size.
 */
using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IListViewItemGlyphRenderer {
        Size GlyphSize { get; }

        void Render(DrawingContext drawingContext, IListViewItem item, Color foreColor, Rectangle rectangle);
    }
}
