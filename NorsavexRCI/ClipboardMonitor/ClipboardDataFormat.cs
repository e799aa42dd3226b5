using System.Drawing;
using System.Windows.Forms;
using Norsavex.RCI.UI;

namespace Norsavex.RCI.ClipboardMonitor
{
    /// <summary>
    /// Kind of data carried by a clipboard change.
    /// </summary>
    public enum ClipboardDataFormat
    {
        Text,
        Image
    }
}
