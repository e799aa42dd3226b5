/*
 * Data a link renderer reads: text, font, image, alignment and padding; ActiveColor sits beside
 * ForeColor, and State reuses the ButtonState type.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface ILinkLabel {
        ContentAlignment Alignment { get; }
        Color ActiveColor { get; }
        Color ForeColor { get; }
        Font Font { get; }
        Image Image { get; }
        Padding Padding { get; }
        ButtonState State { get; }
        string Text { get; }
        bool WordWrap { get; }
    }
}
