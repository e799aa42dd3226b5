/*
 * A progress dialog is a long-valued progress listener that can be shown, closed, reset and given
 * a value-to-message function. A factory builds one for a parent window, with caption and message
 * function optional.
 */
using System;
using System.Windows.Forms;

namespace Norsavex.ComponentModel
{
    public interface IProgressDialog : 
        IProgressListener<long>
    {
        void Show();
        void Close();
        void Reset();
        void SetMessageCreator(Func<long, string> creator);
    }

    public interface IProgressDialogFactory
    {
        IProgressDialog Create
        (
            IWin32Window parent,
            string title,
            string caption = null, 
            Func<long, string> messageCreator = null
        );
    }
}
