/*
 * Draws a tree node glyph into a given rectangle with the caller's colour; GlyphSize reports its
 * size.
 */
using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface ITreeViewNodeGlyphRenderer {
        Size GlyphSize { get; }

        void Render(DrawingContext drawingContext, ITreeViewNode node, Color foreColor, Rectangle rectangle);
    }
}
