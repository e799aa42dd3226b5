/*
 * Measures its desired size and draws itself into a DrawingContext with a given font and button
 * state.
 */
using System.Drawing;
using Norsavex.Windows.Forms;

namespace Norsavex.Drawing
{
    public interface IRenderable
    {
        Size CalculateDesiredSize(DrawingContext drawingContext, Font font);
        void Render(DrawingContext drawingContext, Font font, ButtonState state);
    }
}
