/*
 * Adds no state or members to ItemSource; only its type sets it apart.
 */
namespace Norsavex.Windows.Forms {
    public sealed class SeparatorItemSource : ItemSource {
        public SeparatorItemSource() { }
    }
}
