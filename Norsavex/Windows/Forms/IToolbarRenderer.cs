/*
 * Internal toolbar button drawing: a repaint filter for ButtonState changes, plus background
 * rendering.
 */
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    internal interface IToolbarRenderer {
        bool ShouldInvalidateButton(ButtonState changed);

        void RenderButtonBackground(DrawingContext drawingContext, IButton button);
    }
}
