using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IRadioBoxRenderer {
        Size GlyphSize { get; }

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
        /// RenderGlyph draws just the mark, in an area of GlyphSize.
        /// </summary>
        void Render(DrawingContext drawingContext, IRadioBox box);

        void RenderGlyph(DrawingContext drawingContext, IRadioBox box);
    }
}
