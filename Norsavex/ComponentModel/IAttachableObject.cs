/*
 * Contract for objects that hold values keyed by AttachedProperty: get, set, reset or test for the
 * default, plus adding and removing per-property handlers and raising an attached event.
 */
using System;

namespace Norsavex.ComponentModel
{
    public interface IAttachableObject
    {
        bool IsDefaultValue(AttachedProperty property);

        object GetValue(AttachedProperty property);

        void SetValue(AttachedProperty property, object value);

        void ResetValue(AttachedProperty property);

        void AddAttachedEventListener(AttachedProperty property, EventHandler handler);
        
        void RemoveAttachedEventListener(AttachedProperty property, EventHandler handler);

        void RaiseAttachedEvent
            (AttachedPropertyChangedEventArgs e);
    }
}
