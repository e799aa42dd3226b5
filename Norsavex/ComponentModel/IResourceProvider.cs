/*
 * Looks up a Resource by an object key using the try pattern.
 */
namespace Norsavex.ComponentModel
{
    public interface IResourceProvider
    {
        bool TryGetResource(object key, out Resource resource);
    }
}
