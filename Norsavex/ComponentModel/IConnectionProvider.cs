/*
 * Exposes a path, hands out a property connection and an enumerable connection, and offers
 * Refresh.
 */
namespace Norsavex.ComponentModel
{
    public interface IConnectionProvider
    {
        string Path { get; }
        IPropertyConnection GetPropertyConnection();
        IEnumerablePropertyConnection GetEnumerableConnection();
        void Refresh();
    }
}
