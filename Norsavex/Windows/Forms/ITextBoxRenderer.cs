using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface ITextBoxRenderer {
        /// <summary>
        /// Determines whether a render moment, indicated by the specified <see cref="TextBoxState"/> value, requires the textbox to be redrawn.
        /// </summary>
        /// <param name="state">The <see cref="TextBoxState"/> value.</param>
        /// <returns>
        ///   <c>true</c> if a render moment, indicated by the specified <see cref="TextBoxState"/> value, requires the textbox to be redrawn; otherwise,
        ///   <c>false</c>.
        /// </returns>
        bool ShouldInvalidate(TextBoxState state);

        /// <summary>
        /// Renders the background.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="box">The box.</param>
        void RenderBackground(DrawingContext drawingContext, ITextBox box);
    }
}
