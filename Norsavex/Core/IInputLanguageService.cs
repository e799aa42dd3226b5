/*
 * Gets or sets the current Windows Forms InputLanguage and raises CurrentChanged.
 */
using System;
using System.Windows.Forms;

namespace Norsavex.Core
{
    public interface IInputLanguageService
    {
        InputLanguage Current { get; set; }
        event EventHandler CurrentChanged;
    }
}
