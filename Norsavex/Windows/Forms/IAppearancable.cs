/*
 * Implemented by objects an IAppearanceProvider maps to an Appearance; Apply takes no arguments.
 */
namespace Norsavex.Windows.Forms {
    public interface IAppearancable {
        void Apply();
    }
}
