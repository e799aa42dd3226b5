using Norsavex.Drawing;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IComboBoxRenderer {
        /// <summary>
        /// Gets the width of the button in the specified bounds and with the specified font.
        /// </summary>
        int ButtonWidth { get; }

        /// <summary>
        /// Determines whether a render moment, indicated by the specified <see cref="ComboBoxState"/> value, requires the combobox to be repainted.
        /// </summary>
        /// <param name="changed">The <see cref="ComboBoxState"/> value.</param>
        /// <param name="style">The <see cref="ComboBoxStyle "/> value.</param>
        /// <returns>
        ///   <c>true</c> if a render moment, indicated by the specified <see cref="ComboBoxState"/> value, requires the combobox to be repainted;
        ///   otherwise, <c>false</c>.
        /// </returns>
        bool ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style);

        /// <summary>
        /// Calculates the bounds of the combobox button in the specified bounds and with the specified font.
        /// </summary>
        /// <param name="rect">The rectangle of the combobox.</param>
        /// <returns></returns>
        Rectangle CalculateButtonBounds(Rectangle rect);

        /// <summary>
        /// The background and foreground can be drawn separately; Render draws the whole box.
        /// </summary>
        void RenderBackground(DrawingContext drawingContext, IComboBox comboBox);

        void RenderForeground(DrawingContext drawingContext, IComboBox comboBox);
        void Render(DrawingContext drawingContext, IComboBox comboBox);
    }
}
