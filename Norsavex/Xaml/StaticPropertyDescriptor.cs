/*
 * Turns text such as "local:Colors.Red" into a static PropertyInfo. TryParse splits the text into
 * prefix, type name and member name. Resolve asks a DeserializationContext for the type, then
 * reflects on that type for a static property. Results, null included, are kept in a shared,
 * lock-guarded cache keyed by type and member, so each pair is reflected on at most once per
 * result stored.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Norsavex.Xaml
{
    public class StaticPropertyDescriptor
    {
        /// <summary>
        /// Type is compared by reference and member by ordinal string equality, and the hash
        /// combines both.
        /// </summary>
        private sealed class CacheKey
        {
            private readonly Type type;
            private readonly string member;

            public CacheKey(Type type, string member)
            {
                this.type = type;
                this.member = member;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                if (obj.GetType() != typeof(CacheKey))
                    return false;

                var key = (CacheKey)obj;
                return key.type == this.type && key.member == this.member;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    int res = type != null ? type.GetHashCode() : 0;
                    // Multiplying by 397 before the XOR keeps a type and member pair from hashing
                    // the same as its swapped counterpart.
                    res = ((res * 397) ^ (member != null ? member.GetHashCode() : 0));
                    return res;
                }
            }
        }

        /// <summary>
        /// Shared across all instances and threads, so every access takes a lock on the dictionary
        /// itself.
        /// </summary>
        private static readonly Dictionary<CacheKey, PropertyInfo> Cache = new Dictionary<CacheKey, PropertyInfo>();

        private readonly Type type;
        private readonly string prefix;
        private readonly string typeName;
        private readonly string member;

        private StaticPropertyDescriptor(Type type, string member)
        {
            this.type = type;
            this.member = member;
        }

        private StaticPropertyDescriptor(string prefix, string typeName, string member)
        {
            this.prefix = prefix;
            this.typeName = typeName;
            this.member = member;
        }

        public string Prefix
        {
            get { return prefix; }
        }

        public string TypeName
        {
            get { return typeName; }
        }

        public string Member
        {
            get { return member; }
        }

        private PropertyInfo Resolve(DeserializationContext context)
        {
            // A type given directly skips resolution, otherwise the context resolves prefix and
            // type name. A null type returns null without touching the cache.
            var type = this.type ?? context.ResolveType(this.prefix, this.typeName);
            if (type == null)
                return null;

            var key = new CacheKey(type, this.member);
            PropertyInfo info;
            lock (Cache)
            {
                if (Cache.TryGetValue(key, out info))
                {
                    return info;
                }
            }

            // The lock is not held here, so two threads can both reflect on the same key, and the
            // later store keeps an equal result. DeclaredOnly means static properties inherited
            // from a base type are not found, and a null result is cached like any other.
            info = type.GetProperty(this.member,
                BindingFlags.DeclaredOnly | BindingFlags.Static |
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            lock (Cache)
            {
                Cache[key] = info;
            }
            return info;
        }

        /// <summary>
        /// For "local:Colors.Red", firstColon is 5 and lastDot is 12, giving prefix "local", type
        /// "Colors" and member "Red". For "a:N.T.M", the type is "N.T". The method rejects null or
        /// blank text, text with no dot, a dot at position 0, and a last dot before the first
        /// colon.
        /// </summary>
        public static bool TryParse(string text, out StaticPropertyDescriptor si)
        {
            si = null;
            if (text == null)
                return false;

            text = text.Trim();
            if (string.IsNullOrEmpty(text))
                return false;

            var firstColon = text.IndexOf(':');
            var lastDot = text.LastIndexOf('.');

            if (lastDot < firstColon || lastDot <= 0)
                return false;

            var prefix = string.Empty;
            string typeName;
            var member = text.Substring(lastDot + 1);
            // A colon at position 0 is not treated as a prefix separator, so ":T.M" keeps ":T" as
            // the type name with an empty prefix.
            if (firstColon > 0)
            {
                prefix = text.Substring(0, firstColon);
                typeName = text.Substring(firstColon + 1, lastDot - firstColon - 1);
            }
            else
            {
                typeName = text.Substring(0, lastDot);
            }

            si = new StaticPropertyDescriptor(prefix, typeName, member);
            return true;
        }

        /// <summary>
        /// Unlike the text overload, this one throws for a null type or empty member rather than
        /// returning false.
        /// </summary>
        public static bool TryResolve(DeserializationContext context, System.Type type, string member, out PropertyInfo propertyInfo)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(member))
                throw new ArgumentNullException(nameof(member));

            var sd = new StaticPropertyDescriptor(type, member);
            propertyInfo = sd.Resolve(context);
            return propertyInfo != null;
        }

        public static bool TryResolve(DeserializationContext context, string text, out PropertyInfo propertyInfo)
        {
            propertyInfo = null;
            StaticPropertyDescriptor sd;
            var result = StaticPropertyDescriptor.TryParse(text, out sd);
            if (result)
            {
                propertyInfo = sd.Resolve(context);
                return propertyInfo != null;
            }
            return false;
        }
    }
}
