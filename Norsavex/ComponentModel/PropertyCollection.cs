using System.Collections.ObjectModel;

namespace Norsavex.ComponentModel {
    /// <summary>
    /// The child properties of a StableObject, written and read in this order.
    /// </summary>
    public sealed class PropertyCollection : Collection<IProperty> {
    }
}
