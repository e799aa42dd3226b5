/*
 * Indexes a set of mappings by their XmlNamespace and designates one as the default. Lookups with
 * a null or empty namespace return that default, and unknown namespaces return null. Enumeration
 * yields the stored mappings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Norsavex.Xaml
{
    public sealed class MappingCollection : IEnumerable<Mapping>
    {
        private readonly Mapping defaultMapping;

        private readonly Dictionary<string, Mapping> mappings;

        public MappingCollection(ICollection<Mapping> mappings, string ns)
        {
            // The default is the first mapping whose XmlNamespace equals ns, or null when none
            // does.
            defaultMapping = mappings.FirstOrDefault(m => m.XmlNamespace == ns);
            this.mappings = new Dictionary<string, Mapping>(mappings.Count);
            foreach (var mapping in mappings)
            {
                // Dictionary.Add throws on two mappings with the same XmlNamespace, or on a null
                // one.
                this.mappings.Add(mapping.XmlNamespace, mapping);
            }
        }

        public Mapping this[string ns]
        {
            get
            {
                // A null or empty name, as an unprefixed element may produce, maps to the default
                // chosen at construction.
                if (string.IsNullOrEmpty(ns))
                {
                    return defaultMapping;
                }

                Mapping mapping;
                if (!mappings.TryGetValue(ns, out mapping))
                {
                    return null;
                }
                return mapping;
            }
        }

        public IEnumerator<Mapping> GetEnumerator()
        {
            return mappings.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
