/*
 * Exposes a settable IsDirty flag and an IsDirtyChanged event.
 */
using System;

namespace Norsavex.ComponentModel
{
    public interface IEditableObject
    {
        bool IsDirty { get; set; }
        event EventHandler IsDirtyChanged;
    }
}
