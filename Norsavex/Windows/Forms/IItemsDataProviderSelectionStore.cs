/*
 * Answers whether a given item is selected.
 */
namespace Norsavex.Windows.Forms
{
    public interface IItemsDataProviderSelectionStore
    {
        bool IsItemSelected(object item);
    }
}
