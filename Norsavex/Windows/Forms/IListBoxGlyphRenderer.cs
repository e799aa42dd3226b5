/*
 * Draws a per-item glyph for a ListBoxItem; GlyphSize reports its size.
 */
using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IListBoxGlyphRenderer {
        Size GlyphSize { get; }

        void Render(DrawingContext drawingContext, ListBoxItem item);
    }
}
