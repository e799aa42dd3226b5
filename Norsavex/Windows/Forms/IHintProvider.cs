/*
 * Attaches a hint string to a Windows Forms control.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IHintProvider
    {
        void SetHint(Control control, string hint);
    }
}
