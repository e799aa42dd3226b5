/*
 * Horizontal placement within the parent for ILayoutControl; Stretch is 0, the default.
 */
namespace Norsavex.Windows.Forms {
    public enum HorizontalAlignment {
        Stretch,
        Left,
        Center,
        Right
    }
}
