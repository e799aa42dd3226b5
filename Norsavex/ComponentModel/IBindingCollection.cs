/*
 * Enumerable set of Binding objects looked up by property name, with add, remove and clear.
 */
using System.Collections.Generic;

namespace Norsavex.ComponentModel
{
    public interface IBindingCollection : IEnumerable<Binding>
    {
        Binding Get(string property);
        bool Contains(string property);
        void Add(Binding binding);
        void Remove(Binding binding);
        void Clear();
    }
}
