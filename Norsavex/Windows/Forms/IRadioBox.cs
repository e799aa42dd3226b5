/*
 * A radio box is an IButton plus Spacing; IsChecked hides the base member with new.
 */
namespace Norsavex.Windows.Forms {
    public interface IRadioBox : IButton {
        int Spacing { get; }

        new bool IsChecked { get; }
    }
}
