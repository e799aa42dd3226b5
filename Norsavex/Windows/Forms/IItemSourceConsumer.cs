/*
 * Object that reads items from an ItemSource, which it exposes read-only.
 */
namespace Norsavex.Windows.Forms {
    public interface IItemSourceConsumer {
        ItemSource Source { get; }
    }
}
