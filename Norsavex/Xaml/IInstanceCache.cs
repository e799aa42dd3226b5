namespace Norsavex.Xaml
{
    /// <summary>
    /// Caches instances by string key.
    /// </summary>
    public interface IInstanceCache
    {
        void AddInstannce(string key, object instance);
        bool TryGetInstance(string key, out object instance);
    }
}
