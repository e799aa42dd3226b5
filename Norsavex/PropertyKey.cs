/*
 * Bundles a property name with a derived event key and, optionally, cached change-notification
 * arguments. Callers can then convert one PropertyKey to either form instead of building them each
 * time.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace Norsavex
{
    [DebuggerDisplay("{name}")]
    public sealed class PropertyKey
    {
        private readonly string name;
        private readonly EventKey eventKey;
        private readonly PropertyChangedEventArgs propertyChangedEventArgs;

        public PropertyKey(string name, bool hasPropertyNotification = true)
        {
            this.name = name;
            // The event key name is the property name plus "Changed", so "Text" gives
            // "TextChanged".
            this.eventKey = new EventKey(string.Format("{0}Changed", name));
            this.propertyChangedEventArgs = hasPropertyNotification ?
                new PropertyChangedEventArgs(name) : null;
        }

        public override string ToString() { return name; }

        public static explicit operator PropertyChangedEventArgs(PropertyKey pk)
        {
            // Yields null when the key was built with hasPropertyNotification false.
            return pk.propertyChangedEventArgs;
        }

        public static implicit operator EventKey(PropertyKey pk)
        {
            return pk.eventKey;
        }
    }
}
