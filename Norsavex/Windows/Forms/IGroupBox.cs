/*
 * Group box data for rendering; ForegroundColor is nullable, so it may carry no colour.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IGroupBox {
        Font Font { get; }
        int HeaderHeight { get; }
        string Text { get; }
        Color? ForegroundColor { get; }
    }
}
