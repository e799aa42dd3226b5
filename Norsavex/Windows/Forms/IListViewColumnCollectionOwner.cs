/*
 * Owner notified when ListViewColumns are added, removed or cleared, with BeginUpdate and
 * EndUpdate hooks.
 */
namespace Norsavex.Windows.Forms {
    public interface IListViewColumnCollectionOwner {
        void BeginUpdate();

        void EndUpdate();

        void NotifyAdded(ListViewColumn column);

        void NotifyRemoved(ListViewColumn column);

        void NotifyCleared();
    }
}
