namespace Norsavex.Collections.Generic {
    /// <summary>
    /// Event keys of the generic collections; being non-generic, every ObservableList&lt;T&gt;
    /// shares the same keys.
    /// </summary>
    public static class GenericEventKeys {
        public static readonly EventKey ChangedKey = new EventKey("Changed");
        public static readonly EventKey ItemChangedKey = new EventKey("ItemChanged");
    }
}
