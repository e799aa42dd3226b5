namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    /// Kind of change reported to IDirectoryChangesListener.
    /// </summary>
    public enum DirectoryChangeType
    {
        Create,
        Rename,
        Delete
    }
}
