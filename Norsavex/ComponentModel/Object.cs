namespace Norsavex.ComponentModel
{
    /// <summary>
    /// Called when an attached property changes.
    /// </summary>
    public delegate void AttachedPropertyChangedCallback
        (AttachedPropertyChangedEventArgs e);

    public enum BindingMode
    {
        OneWay,
        OneWayToSource,
        TwoWay,
        // Reads the source once when bound and follows no changes.
        None
    }
}
