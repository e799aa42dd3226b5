/*
 * Stack orientation; Vertical is 0, so it is the default.
 */
namespace Norsavex.Windows.Forms {
    public enum StackOrientation {
        Vertical,
        Horizontal
    }
}
