namespace Norsavex.ComponentModel
{
    /// <summary>
    /// Selects whether updates happen automatically or only on demand.
    /// </summary>
    public enum UpdateMode
    {
        Auto,
        Manual
    }
}
