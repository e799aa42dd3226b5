/*
 * Renders check boxes from an ICheckBox: ShouldInvalidate decides which ButtonState changes need a
 * redraw, and GlyphSize reports the glyph's size.
 */
using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface ICheckBoxRenderer {
        Size GlyphSize { get; }
        bool ShouldInvalidate(ButtonState changed);

        void Render(DrawingContext drawingContext, ICheckBox box);

        void RenderGlyph(DrawingContext drawingContext, ICheckBox box);
    }
}
