/*
 * Tree hit-test area; None is an alias of NoWhere, both 0.
 */
namespace Norsavex.Windows.Forms {
    public enum TreeViewHitTestArea {
        NoWhere,
        Button,
        CheckBox,
        Text,
        None = NoWhere
    }
}
