/*
 * Resolves a Type from a prefix and a name.
 */
using System;

namespace Norsavex.Xaml
{
    public interface ITypeResolver
    {
        Type Resolve(string prefix, string name);
    }
}
