/*
 * A tree node that is drawn as a check box, exposing expansion, children, last and root flags,
 * item, image key, parent, state and text width.
 */
namespace Norsavex.Windows.Forms
{
    public interface ITreeViewNode : ICheckBox, IButton
    {
        bool Expanded { get; }
        bool HasChildren { get; }
        bool IsLast { get; }
        bool IsRoot { get; }
        object Item { get; }
        object ImageKey { get; }
        ITreeViewNode Parent { get; }
        TreeViewNodeState NodeState { get; }
        int TextWidth { get; }
    }
}
