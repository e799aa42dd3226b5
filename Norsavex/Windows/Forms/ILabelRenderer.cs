/*
 * Measures and draws an ILabel; GetPreferredSize takes a nullable width, so a caller may measure
 * with or without a proposed width.
 */
using Norsavex.Drawing;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface ILabelRenderer {
        Padding Padding { get; }
        Size GetPreferredSize(Graphics graphics, ILabel label, int? proposedWidth);

        void Render(DrawingContext drawingContext, ILabel label);
    }
}
