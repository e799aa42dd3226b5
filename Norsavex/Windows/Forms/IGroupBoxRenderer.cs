/*
 * Draws a group box from its IGroupBox data into a DrawingContext.
 */
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IGroupBoxRenderer {
        void Render(DrawingContext drawingContext, IGroupBox box);
    }
}
