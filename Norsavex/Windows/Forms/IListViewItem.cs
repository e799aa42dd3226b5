/*
 * A list view row: index, underlying object, state, per-column values and a check-box view.
 */
namespace Norsavex.Windows.Forms
{
    public interface IListViewItem
    {
        int Index { get; }
        object Obj { get; }
        ListViewItemState State { get; }
        
        object GetValue(ListViewColumn column);
        ICheckBox ToCheckBox();
    }
}
