/*
 * Read-only view of button drawing inputs: padding, font, fore colour, state, image, text and text
 * size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IButton
    {
        Padding Padding { get; }
        Font Font { get; }
        Color ForeColor { get; }
        ButtonState State { get; }
        Image Image { get; }
        string Text { get; }
        Size TextSize { get; }
    }
}
