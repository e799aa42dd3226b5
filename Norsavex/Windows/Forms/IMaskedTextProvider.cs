/*
 * Reports only whether the masked text is empty.
 */
namespace Norsavex.Windows.Forms {
    public interface IMaskedTextProvider {
        bool IsTextEmpty { get; }
    }
}
