/*
 * Measures and draws an ILinkLabel as ILabelRenderer does a label; proposedWidth may be null,
 * meaning no width is given.
 */
using Norsavex.Drawing;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface ILinkLabelRenderer {
        Padding Padding { get; }
        Size GetPreferredSize(Graphics graphics, ILinkLabel linkLabel, int? proposedWidth);

        void Render(DrawingContext drawingContext, ILinkLabel linkLabel);
    }
}
