/*
 * Gives the hosting window, and lets content set a dialog result and close.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IWindowSite
    {
        IWin32Window Window { get; }
        void SetResult(DialogResult result);
        void Close();
    }
}
