namespace Norsavex.ComponentModel
{
    /// <summary>
    /// Selects whether updates happen automatically or only on demand.
    /// </summary>
    public enum UpdateMode
    {
        Auto,
        Manual,

        // Automatic: the target's value is pushed to the source on every change.
        Immediately = Auto,
        PropertyChanged = Auto,
        OnPropertyChanged = Auto,
        OnPropertyChanging = Auto,
        Always = Auto,

        // On demand: pushed by Sync, e.g. when the control loses focus.
        LostFocus = Manual,
        Explicit = Manual
    }
}
