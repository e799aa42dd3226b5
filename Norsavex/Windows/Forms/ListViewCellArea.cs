/*
 * Part of a list view cell, with NoWhere for none of them.
 */
namespace Norsavex.Windows.Forms {
    public enum ListViewCellArea {
        Check,
        Image,
        Text,
        NoWhere
    }
}
