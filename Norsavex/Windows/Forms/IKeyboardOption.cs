/*
 * Exposes a Windows Forms Keys value.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IKeyboardOption
    {
        Keys Keys { get; }
    }
}
