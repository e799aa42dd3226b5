/*
 * Receives the end of a label edit, told to commit or roll back.
 */
namespace Norsavex.Windows.Forms {
    public interface ILabelEditorOwner {
        void EndLabelEdit(EndLabelEditContext context);
    }
}
