/*
 * Exposes a CanCreate flag and a New method that returns an object.
 */
namespace Norsavex.ComponentModel
{
    public interface IElementCreator
    {
        bool CanCreate { get; }
        object New();
    }
}
