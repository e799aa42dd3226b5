/*
 * Filtering support: a Filtered flag with a change event, a Filter call, and a control created for
 * a drop-down.
 */
using System;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IFilterable
    {
        bool Filtered { get; }
        Control CreateControl(IDropDown dropDown);
        void Filter();
        event EventHandler FilteredChanged;
    }
}
