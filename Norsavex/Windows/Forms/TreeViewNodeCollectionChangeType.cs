/*
 * Kind of node collection change passed to ITreeViewNodeHost.NotifyNodesChanged.
 */
namespace Norsavex.Windows.Forms {
    internal enum TreeViewNodeCollectionChangeType {
        Insert,
        Remove,
        Clear
    }
}
