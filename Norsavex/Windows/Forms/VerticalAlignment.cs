/*
 * Vertical placement within the parent; Stretch is 0, so it is the default.
 */
namespace Norsavex.Windows.Forms {
    public enum VerticalAlignment {
        Stretch,
        Top,
        Center,
        Bottom
    }
}
