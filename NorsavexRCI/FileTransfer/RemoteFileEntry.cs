using System;

namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    ///     Content of a remote file represented by a <see cref="DirectoryEntry" /> .
    /// </summary>
    public class RemoteFileEntry : DirectoryEntry
    {
        /// <summary>
        ///     Creates a new instance of <see cref="RemoteFileEntry" />
        /// </summary>
        /// <param name="fileSystemItem">Path of file or directory.</param>
        /// <param name="type">File type of the directory entry.</param>
        /// <param name="lastWriteTime">Last write time that has been read from remote file.</param>
        /// <param name="size">File size in bytes.</param>
        /// <param name="imageIndex">Index of the file type image.</param>
        public RemoteFileEntry(string fileSystemItem, DirectoryEntryType type, DateTime lastWriteTime, long size, int imageIndex)
            : base(fileSystemItem, type, lastWriteTime, size)
        {
            // The index is only stored here and is not checked against any image list, so a caller
            // must pass one that is valid for the list it is shown with.
            ImageIndex = imageIndex;
        }

        /// <summary>
        ///     Index of the file type images.
        /// </summary>
        public int ImageIndex { get; }
    }
}
