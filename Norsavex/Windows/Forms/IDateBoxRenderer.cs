using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IDateBoxRenderer {
        /// <summary>
        /// Determines whether a render moment, indicated by the specified <see cref="DateBoxState"/> value, requires the combobox to be repainted.
        /// </summary>
        /// <param name="changed">The <see cref="DateBoxState"/> value.</param>
        /// <returns>
        ///   <c>true</c> if a render moment, indicated by the specified <see cref="DateBoxState"/> value, requires the combobox to be repainted; otherwise, <c>false</c>.
        /// </returns>
        bool ShouldInvalidate(DateBoxState changed);

        /// <summary>
        /// The background and button are drawn separately; Render draws all of it.
        /// </summary>
        void RenderBackground(DrawingContext drawingContext, IDateBox box);

        void RenderButton(DrawingContext drawingContext, IDateBox box);

        void Render(DrawingContext drawingContext, IDateBox box);

        /// <summary>
        /// Calculates the bounds of the combobox button in the specified bounds and with the specified font.
        /// </summary>
        /// <param name="rect">The rectangle of the date box.</param>
        /// <returns></returns>
        Rectangle CalculateButtonBounds(Rectangle rect);
    }
}
