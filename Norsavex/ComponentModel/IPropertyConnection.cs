/*
 * A settable Value paired with its PropertyDescriptor and a ValueChanged event.
 */
using System;
using System.ComponentModel;

namespace Norsavex.ComponentModel
{
    public interface IPropertyConnection
    {
        object Value { get; set; }
        PropertyDescriptor Property { get; }
        event EventHandler ValueChanged;
    }
}
