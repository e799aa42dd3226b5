/*
 * Read-only combo box data a renderer needs: text, font, colour, state and style.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IComboBox {
        Font Font { get; }
        Color ForeColor { get; }

        ComboBoxState State { get; }

        ComboBoxStyle Style { get; }
        string Text { get; }
    }
}
