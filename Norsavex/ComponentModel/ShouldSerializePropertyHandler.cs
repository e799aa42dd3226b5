/*
 * Given an IProperty, returns a bool that, by its name, says whether to serialize it.
 */
namespace Norsavex.ComponentModel
{
    public delegate bool ShouldSerializePropertyHandler
        (IProperty property);
}
