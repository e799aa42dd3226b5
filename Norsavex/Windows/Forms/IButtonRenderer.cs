using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IButtonRenderer {
        /// <summary>
        /// Determines whether a render moment, indicated by the specified <see cref="ButtonState"/> value, requires the button to be redrawn.
        /// </summary>
        /// <param name="changed">The <see cref="ButtonState"/> value.</param>
        /// <returns>
        ///   <c>true</c> if a render moment, indicated by the specified <see cref="ButtonState"/> value, requires the button to be redrawn; otherwise,
        ///   <c>false</c>.
        /// </returns>
        bool ShouldInvalidate(ButtonState changed);

        /// <summary>
        /// Called to draw; ShouldInvalidate decides when a redraw is needed.
        /// </summary>
        void Render(DrawingContext drawingContext, IButton button);
    }
}
