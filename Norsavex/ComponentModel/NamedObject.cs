using System.Diagnostics;

namespace Norsavex.ComponentModel
{
    /// <summary>
    /// An object that only has a name: used as a sentinel or key compared by reference; the name
    /// is what ToString shows.
    /// </summary>
    [DebuggerDisplay("{name}")]
    public class NamedObject
    {
        private readonly string name;

        public NamedObject(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }
    }
}
