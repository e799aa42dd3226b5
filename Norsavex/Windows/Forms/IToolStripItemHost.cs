/*
 * Host an item tells about preferred size changes and asks to relayout.
 */
namespace Norsavex.Windows.Forms {
    public interface IToolStripItemHost {
        void NotifyPreferredSizeChanged();

        void PerformLayout();
    }
}
