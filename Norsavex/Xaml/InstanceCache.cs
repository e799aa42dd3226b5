/*
 * Keeps a map from names to created objects for one deserialization pass. Create returns a new,
 * empty cache that contexts share, and keys match regardless of case.
 */
using System.Collections.Generic;

namespace Norsavex.Xaml
{
    sealed class InstanceCache : IInstanceCache
    {
        private readonly IDictionary<string, object> cache;

        private InstanceCache()
        {
            // Keys compare with the invariant culture and ignore case, so "Button1" and "button1"
            // are one entry.
            this.cache = new Dictionary<string, object>(System.StringComparer.InvariantCultureIgnoreCase);
        }

        public void AddInstance(string key, object instance)
        {
            // Uses the indexer rather than Add, so a repeated key replaces the earlier object
            // instead of throwing.
            cache[key] = instance;
        }

        public bool TryGetInstance(string key, out object instance)
        {
            return cache.TryGetValue(key, out instance);
        }

        public static IInstanceCache Create()
        {
            return new InstanceCache();
        }
    }
}
