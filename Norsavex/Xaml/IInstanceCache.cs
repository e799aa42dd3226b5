/*
 * Stores instances by string key and retrieves them through a try pattern.
 */
namespace Norsavex.Xaml
{
    public interface IInstanceCache
    {
        void AddInstance(string key, object instance);
        bool TryGetInstance(string key, out object instance);
    }
}
