/*
 * Column header data for rendering; Alignment is nullable, so a header may leave it unset, while
 * Sortable and Filterable flag its features.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface IListViewHeader {
        ContentAlignment? Alignment { get; }
        bool Filterable { get; }
        Font Font { get; }
        bool Sortable { get; }
        ListViewHeaderState State { get; }
        string Text { get; }
    }
}
