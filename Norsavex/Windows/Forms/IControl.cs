/*
 * Exposes a settable back colour, whether the control is a container, and whether it supports
 * transparent back colours.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IControl {
        Color BackColor { get; set; }
        bool IsContainer { get; }
        bool SupportTransparentBackColor { get; }
    }
}
