/*
 * Enumerable item set with add, remove, contains and clear that can create an
 * IObservableEnumerable.
 */
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    public interface IItemStateProvider : System.Collections.IEnumerable
    {
        void Add(object item);
        void Remove(object item);
        bool Contains(object item);
        void Clear();
        IObservableEnumerable CreateObservable();
    }
}
