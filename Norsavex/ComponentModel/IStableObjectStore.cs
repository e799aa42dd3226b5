/*
 * Loads into, and saves, a given StableObject instance.
 */
namespace Norsavex.ComponentModel
{
    public interface IStableObjectStore
    {
        void Load(StableObject instance);
        void Save(StableObject instance);
    }
}
