/*
 * Names a split panel's first or second content, or None.
 */
namespace Norsavex.Windows.Forms {
    public enum SplitPanelContent {
        None,
        Content1,
        Content2
    }
}
