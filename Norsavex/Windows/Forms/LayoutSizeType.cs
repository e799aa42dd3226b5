/*
 * How a layout size is given: automatic, percentage or pixels.
 */
namespace Norsavex.Windows.Forms {
    public enum LayoutSizeType {
        Auto,
        Percent,
        Pixel
    }
}
