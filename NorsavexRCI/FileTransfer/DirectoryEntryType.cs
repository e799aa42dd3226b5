namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    /// Kind of node in a browsed directory tree.
    /// </summary>
    public enum DirectoryEntryType
    {
        Root,
        Directory,
        File
    }
}
