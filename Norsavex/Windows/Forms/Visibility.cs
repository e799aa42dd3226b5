/*
 * Layout visibility; Visible is 0, the default, then Hidden and Collapsed.
 */
namespace Norsavex.Windows.Forms {
    public enum Visibility {
        Visible,
        Hidden,
        Collapsed
    }
}
