namespace Norsavex.Windows.Forms
{
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}
