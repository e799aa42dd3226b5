/*
 * Tool strip item with a settable host and size strategy; ProcessShortcut returns a bool for a key
 * combination.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface IToolStripItem {
        IToolStripItemHost Host { get; set; }
        ToolStripItemSizeStrategy SizeStrategy { get; set; }

        bool ProcessShortcut(Keys keyData);
    }
}
