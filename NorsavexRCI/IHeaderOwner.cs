using System;
using System.Drawing;

namespace Norsavex.RCI
{
    /// <summary>
    /// Implemented by the window that hosts a file transfer header. The header lays itself out from
    /// ClientRectangle and SizeChanged.
    /// </summary>
    interface IHeaderOwner
    {
        Rectangle ClientRectangle { get; }
        void ToggleViewMode();
        void Close();

        event EventHandler SizeChanged;
    }
}
