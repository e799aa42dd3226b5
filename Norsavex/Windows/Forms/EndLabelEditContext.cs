/*
 * Passed to ILabelEditorOwner.EndLabelEdit to say whether the edit commits or rolls back.
 */
namespace Norsavex.Windows.Forms {
    public enum EndLabelEditContext {
        Commit,
        Rollback
    }
}
