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
        Reset,
        Add = InsertItem,
        Insert = InsertItem,
        ItemAdded = InsertItem,
        Change = SetItem,
        Replace = SetItem,
        ItemChanged = SetItem,
        Remove = DeleteItem,
        ItemRemoved = DeleteItem,
        Move = MoveItem,
        Clear = Reset,
        CollectionInitialized = Reset,
        /// <summary>
        /// Not raised by the observable lists; switches that name it take no action for it.
        /// </summary>
        CollectionReset,
        Fetch = CollectionReset
    }
}
