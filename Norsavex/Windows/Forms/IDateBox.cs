/*
 * Gives a date box renderer only the box's current DateBoxState.
 */
namespace Norsavex.Windows.Forms {
    public interface IDateBox {
        DateBoxState State { get; }
    }
}
