/*
 * Text box sizing mode, Normal (0, the default) or Expandable.
 */
namespace Norsavex.Windows.Forms {
    public enum TextBoxSizeMode {
        Normal,
        Expandable
    }
}
