/*
 * Groups string constants into two nested classes: attribute names, and element names with one per
 * value kind such as Boolean, Guid or Collection. Each constant's value equals its own identifier.
 * Because they are const fields, their values are compiled into every place that uses them.
 */
namespace Norsavex.ComponentModel
{
    internal static class Names
    {
        public static class Attribute
        {
            public const string Id = "Id";
            public const string Value = "Value";
        }
        
        public static class Element
        {
            public const string Boolean = "Boolean";
            public const string Collection = "Collection";
            public const string Single = "Single";
            public const string Double = "Double";
            public const string Guid = "Guid";
            public const string Integer = "Integer";
            public const string String = "String";
            public const string Object = "Object";
        }
    }
}
