namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    /// Gets the old and new path of a directory entry for each change.
    /// </summary>
    interface IDirectoryChangesListener
    {
        /// <summary>
        /// For Rename both names are given; for Create and Delete one of them may carry no meaning.
        /// </summary>
        void NotifyChange(DirectoryChangeType type, string old, string @new);
    }
}
