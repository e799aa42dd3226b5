/*
 * Label data read by ILabelRenderer; ForegroundColor and UseGdiPlus are nullable, so each may be
 * unset, and Padding is the Windows Forms type.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface ILabel {
        ContentAlignment Alignment { get; }
        Font Font { get; }
        Color? ForegroundColor { get; }
        Padding Padding { get; }

        LabelState State { get; }
        string Text { get; }
        bool WordWrap { get; }
        bool? UseGdiPlus { get; }
    }
}
