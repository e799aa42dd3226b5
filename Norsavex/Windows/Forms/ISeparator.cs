/*
 * Separator data for rendering: text with its font and fore colour.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface ISeparator {
        Color ForeColor { get; }
        Font Font { get; }
        string Text { get; }
    }
}
