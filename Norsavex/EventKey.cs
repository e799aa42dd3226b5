using System.Diagnostics;

namespace Norsavex
{
    /// <summary>
    /// Identity key for an event in a handler store (Entity, Control.Events); two keys are equal
    /// only when they are the same instance, so keys with one name do not clash.
    /// </summary>
    [DebuggerDisplay("{name}")]
    public sealed class EventKey
    {
        private readonly string name;

        public EventKey(string name)
        {
            this.name = name;
        }

        public override string ToString() { return name; }
    }
}
