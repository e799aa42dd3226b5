/*
 * Maps an IAppearancable to its Appearance and raises Changed, a plain EventHandler event.
 */
using System;

namespace Norsavex.Windows.Forms {
    public interface IAppearanceProvider {
        Appearance GetAppearance(IAppearancable appearancable);
        event EventHandler Changed;
    }
}
