/*
 * Disposable drop-down that is shown for an owner and a content control with a placement hint;
 * Close takes an optional cookie.
 */
using System;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IDropDown : IDisposable
    {
        void Show(Control owner, Control control, DropDownHint hint);
        void UpdateBounds();
        void Close(object cookie = null);
    }
}
