/*
 * Text alignment; Left is 0, so it is the default.
 */
namespace Norsavex.Windows.Forms {
    public enum TextAlignment {
        Left,
        Center,
        Right
    }
}
