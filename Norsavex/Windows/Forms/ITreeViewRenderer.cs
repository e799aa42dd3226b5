/*
 * Draws a tree view's background and its nodes; a node can be drawn whole or as background and
 * foreground, and its glyph from TreeViewNodeState alone.
 */
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface ITreeViewRenderer {
        int ButtonWidth { get; }

        void RenderTreeViewNodeGlyph(DrawingContext context, TreeViewNodeState nodeState);

        void RenderTreeViewNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props);

        void RenderTreeViewNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props);

        void RenderTreeViewNode(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props);

        void RenderBackground(DrawingContext context, ITreeView view);
    }
}
