/*
 * Shows the option form modally over the given window for the root option and returns true only
 * when the dialog ends with OK.
 */
using Norsavex.ComponentModel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public static class OptionManager
    {
        public static bool Edit(IWin32Window window, Option root, string? caption = null, Icon? icon = null)
        {
            IDisposable? contextDisposer = null;
            try
            {
                using (OptionForm form = new OptionForm())
                {
                    OptionFormContext optionFormContext = new OptionFormContext(caption, icon, root, form);
                    // The context is disposed in the outer finally, after the using block has
                    // disposed the form. It is also disposed when ShowDialog throws.
                    contextDisposer = optionFormContext;
                    form.AssignContext(optionFormContext);
                    return form.ShowDialog(window) == DialogResult.OK;
                }
            }
            finally { contextDisposer?.Dispose(); }
        }
    }
}
