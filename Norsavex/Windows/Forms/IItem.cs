/*
 * Node of a layout tree: it knows its ILayoutOwner and a settable Parent, and is measured and
 * arranged into given bounds.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface IItem {
        ILayoutOwner Owner { get; }
        IItem Parent { get; set; }

        void Arrange(Rectangle arrangeBounds);

        void Measure();
    }
}
