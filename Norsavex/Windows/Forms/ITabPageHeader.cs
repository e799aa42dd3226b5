/*
 * Tab header data for rendering: text, image, font, padding and state; Foreground is nullable, so
 * colour may be unset.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface ITabPageHeader {
        Font Font { get; }
        Color? Foreground { get; }

        Padding Padding { get; }

        TabPageHeaderState State { get; }

        Image Image { get; }
        string Text { get; }
    }
}
