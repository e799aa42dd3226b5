namespace Norsavex.Windows.Forms {
    /// <summary>
    /// A tree view as its renderer sees it; renderers that need the control cast it to Control.
    /// </summary>
    public interface ITreeView {
    }
}
