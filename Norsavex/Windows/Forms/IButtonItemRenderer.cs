/*
 * Draws a tool strip item's image and text from Windows Forms render event arguments.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IButtonItemRenderer
    {
        void RenderItemImage(ToolStripItemImageRenderEventArgs e);
        void RenderItemText(ToolStripItemTextRenderEventArgs e);
    }
}
