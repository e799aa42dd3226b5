/*
 * Gives a text box renderer only the box's current TextBoxState.
 */
namespace Norsavex.Windows.Forms {
    public interface ITextBox {
        TextBoxState State { get; }
    }
}
