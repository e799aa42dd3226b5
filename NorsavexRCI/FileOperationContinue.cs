namespace Norsavex.RCI
{
    /// <summary>
    /// Decision on how to go on after a file operation fails.
    /// </summary>
    public enum FileOperationContinue
    {
        Continue,
        Abort,
        Retry
    }
}
