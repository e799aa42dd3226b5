/*
 * Internal host of a TreeViewNodeCollection: it exposes load, expand and read-only state, measures
 * node objects through a measure context, tracks checked nodes, and takes change and size notices.
 */
namespace Norsavex.Windows.Forms {
    internal interface ITreeViewNodeHost {
        TreeViewNodeCollection Nodes { get; }

        bool IsLoaded { get; }

        bool IsExpanded { get; }

        bool IsReadOnly { get; }

        int ButtonWidth { get; }

        TreeViewMeasureContext CreateMeasureContext();

        void ReleaseMeasureContext(TreeViewMeasureContext context);

        TreeViewMeasureResult MeasureNode(object obj);

        void InvalidateNodes(TreeViewNode node, bool andBelow);

        /// <summary>
        /// The owner argument names the host whose collection changed, along with the change kind
        /// and the node.
        /// </summary>
        void NotifyNodesChanged(ITreeViewNodeHost owner, TreeViewNodeCollectionChangeType changeType, TreeViewNode node);

        void NotifyChildSizeChanged();

        void AddToCheckedItems(TreeViewNode node);

        void RemoveFromCheckedItems(TreeViewNode node);

        bool Load();

        void Reset();
    }
}
