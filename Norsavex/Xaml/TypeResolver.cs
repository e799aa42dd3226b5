/*
 * Maps an XML prefix and a local name to a CLR type. The prefix is turned into an XML namespace,
 * and an optional custom resolver is tried first. Otherwise the namespace selects a Mapping, whose
 * assembly is found and whose CLR namespace is joined with the name. Assemblies are cached in a
 * static cache shared by all resolvers. Lookup failures are reported as XamlDeserializeException.
 */
using System;
using System.Reflection;
using Norsavex.Collections.Generic;
using System.Xml;

namespace Norsavex.Xaml
{
    public sealed class TypeResolver : ITypeResolver
    {
        /// <summary>
        /// Shared by every resolver. A missing name is filled in by GetAssembly, which looks among
        /// loaded assemblies before loading.
        /// </summary>
        private static readonly SafeCache<string, Assembly> Assemblies =
            new SafeCache<string, Assembly>(GetAssembly);

        private readonly MappingCollection mappings;
        private readonly IXmlNamespaceResolver xmlResolver;
        private readonly ITypeResolver customResolver;

        private TypeResolver(MappingCollection mappings, IXmlNamespaceResolver xmlResolver, ITypeResolver customResolver = null)
        {
            this.mappings = mappings;
            this.xmlResolver = xmlResolver;
            this.customResolver = customResolver;
        }

        private System.Type ResolveCore(string xmlNamespace, string name)
        {
            var mapping = this.mappings[xmlNamespace];
            if (mapping == null)
            {
                throw new XamlDeserializeException("Namespase {0} was not found.".Fmt(xmlNamespace));
            }
            var assemblyName = mapping.AssemblyName;
            var assembly = Assemblies[assemblyName];
            if (assembly == null)
            {
                throw new XamlDeserializeException("Assembly {0} was not loaded.".Fmt(assemblyName));
            }
            // A mapping with ClrNamespace "My.Controls" and name "Button" gives
            // "My.Controls.Button". The lookup in the assembly is case-sensitive.
            var fullName = "{0}.{1}".Fmt(mapping.ClrNamespace, name);
            var type = assembly.GetType(fullName, true, false);
            if (type == null)
            {
                throw new XamlDeserializeException("Connot find Type {0}.".Fmt(fullName));
            }
            return type;
        }

        private System.Type CustomResolveCore(string xmlNamespace, string name)
        {
            if (customResolver != null)
            {
                return customResolver.Resolve(xmlNamespace, name);
            }
            return null;
        }

        /// <summary>
        /// The namespace the prefix maps to is used as the key into the mappings. A null or empty
        /// result selects the collection's default mapping.
        /// </summary>
        System.Type ITypeResolver.Resolve(string prefix, string name)
        {
            var xmlNamespace = xmlResolver.LookupNamespace(prefix);
            // A non-null result from the custom resolver wins. Only a null result falls through to
            // the mapping-based lookup.
            return CustomResolveCore(xmlNamespace, name) ?? ResolveCore(xmlNamespace, name);
        }

        public static ITypeResolver Create(MappingCollection mappings, IXmlNamespaceResolver xmlResolver, ITypeResolver customResolver = null)
        {
            return new TypeResolver(mappings, xmlResolver, customResolver);
        }

        private static Assembly GetAssembly(string name)
        {
            return GetAssemblyFromDomain(name) ?? LoadAssembly(name);
        }

        private static Assembly GetAssemblyFromDomain(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // Matches the simple assembly name without regard to case, and returns the first
                // match in the domain's load order.
                if (string.Equals(assembly.GetName().Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }
            return null;
        }

        private static Assembly LoadAssembly(string name) 
        {
            return Assembly.LoadWithPartialName(name);
        }
    }
}
