/*
 * Draws an ISeparator into a DrawingContext; it offers no size query.
 */
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface ISeparatorRenderer {
        void Render(DrawingContext drawingContext, ISeparator separator);
    }
}
