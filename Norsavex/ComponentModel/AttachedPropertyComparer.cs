/*
 * Decides equality of attached properties by instance identity, for use as a comparer in hashed
 * collections.
 */
namespace Norsavex.ComponentModel
{
    using System.Collections.Generic;

    /// <summary>
    /// A comparer for equality of attached properties
    /// </summary>
    public sealed class AttachedPropertyComparer : IEqualityComparer<AttachedProperty>
    {
        public bool Equals(AttachedProperty x, AttachedProperty y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(AttachedProperty obj)
        {
            // A null argument throws NullReferenceException here.
            return obj.GetHashCode();
        }
    }
}
