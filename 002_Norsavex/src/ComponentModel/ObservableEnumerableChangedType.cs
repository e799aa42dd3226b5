namespace Norsavex.ComponentModel
{
    /// <summary>
    /// The kinds of change reported for an observable sequence.
    /// </summary>
    public enum ObservableEnumerableChangedType
    {
        InsertItem,
        SetItem,
        DeleteItem,
        MoveItem,
        Reset
    }
}
