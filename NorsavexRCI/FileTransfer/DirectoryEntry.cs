using System;
using System.Collections.Generic;
using System.IO;

namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    ///     Base class for the content of a remote directory listed inside main tree and file list view.
    /// </summary>
    public class DirectoryEntry
    {
        /// <summary>
        /// Both the Parent entry and StringLastModified test against this value, so changing it
        /// changes how the parent row is recognised and displayed.
        /// </summary>
        private const string ParentDirPath = "..";
        
        /// <summary>
        ///     Comparer for directory entries.
        /// </summary>
        public static readonly IComparer<DirectoryEntry> Comparer = new DirectoryEntryComparer();

        /// <summary>
        ///     Special <see cref="DirectoryEntry" /> representing the parent directory.
        /// </summary>
        public static readonly DirectoryEntry Parent = new DirectoryEntry(ParentDirPath, DirectoryEntryType.Root, DateTime.Now, 0);

        /// <summary>
        ///     Creates a new instance of <see cref="DirectoryEntry" />.
        /// </summary>
        /// <param name="path">Path of directory.</param>
        /// <param name="type">File type of the directory entry.</param>
        /// <param name="lastWriteTime">Last write time that has been read from remote file.</param>
        /// <param name="size">File size in bytes.</param>
        public DirectoryEntry(string path, DirectoryEntryType type, DateTime lastWriteTime, long size)
        {
            Path = path;
            Type = type;
            LastWriteTime = lastWriteTime;
            Size = size;
        }

        /// <summary>
        ///     Path of file or directory.
        /// </summary>
        public string Path { get; }

        /// <summary>
        ///     File type of the directory entry.
        /// </summary>
        public DirectoryEntryType Type { get; }

        /// <summary>
        ///     Name of the <see cref="DirectoryEntry" />.
        /// </summary>
        public string Name => ToString();

        /// <summary>
        ///     Description text describing the type of the item.
        /// </summary>
        public string Description
        {
            // Root yields empty text, and any value outside the three cases throws rather than
            // showing a blank type.
            get
            {
                switch (Type)
                {
                    case DirectoryEntryType.Root:
                        return string.Empty;

                    case DirectoryEntryType.Directory:
                        return RESX.FolderType;

                    case DirectoryEntryType.File:
                        // The extension keeps its leading dot, e.g. "report.txt" gives ".txt", and
                        // a file with no extension gives empty text.
                        return System.IO.Path.GetExtension(Path);

                    default:
                        throw new IndexOutOfRangeException(nameof(Type));
                }
            }
        }

        /// <summary>
        ///     Last write time.
        /// </summary>
        public DateTime LastWriteTime { get; }

        /// <summary>
        ///     Last write time as string.
        /// </summary>
        public string StringLastModified => string.Equals(Path, ParentDirPath) ? string.Empty : LastWriteTime.ToString("g");

        /// <summary>
        ///     Size of file.
        /// </summary>
        public long Size { get; }

        /// <summary>
        ///     Size of file as string.
        /// </summary>
        public string StringSize => Type != DirectoryEntryType.File ? string.Empty : Shared.Bytes2String(Size);

        /// <summary>
        ///     Returns the directory name or the file name without extension for <see cref="DirectoryEntry" />.
        /// </summary>
        /// <returns>Name of directory or file name without extension (if file).</returns>
        public override string ToString()
        {
            // Equals is reference equality here, so only the shared Parent instance returns "..";
            // a separately created entry with path ".." falls through to GetFileName.
            if (Equals(this, Parent))
                return Path;

            // Files drop their extension ("a/report.txt" shows "report"), while folders keep the
            // full last segment, so "a/my.dir" stays "my.dir". A path ending in a separator gives
            // an empty name.
            return Type == DirectoryEntryType.File ? System.IO.Path.GetFileNameWithoutExtension(Path) : System.IO.Path.GetFileName(Path);
        }

        /// <summary>
        /// Ordering is by the whole path under the current culture, ignoring case, so "B.txt" and
        /// "b.txt" compare equal, and folders and files are mixed together rather than grouped.
        /// </summary>
        private class DirectoryEntryComparer : IComparer<DirectoryEntry>
        {
            /// <summary>
            ///     Compares two specified <see cref="DirectoryEntry" />.
            /// </summary>
            /// <param name="x">The first directory entry to compare.</param>
            /// <param name="y">The second directory entry to compare.</param>
            /// <returns>
            ///     A signed number indicating the relative values of x and y, as shown in the following table.
            ///     <list type="table">
            ///         <listheader>
            ///             <term>Value</term>
            ///             <description>Meaning</description>
            ///         </listheader>
            ///         <item>
            ///             <term>Less than zero</term>
            ///             <description>x is less than y.</description>
            ///         </item>
            ///         <item>
            ///             <term>Zero</term>
            ///             <description>x equals y.</description>
            ///         </item>
            ///         <item>
            ///             <term>Greater than zero</term>
            ///             <description>x is greater than y.</description>
            ///         </item>
            ///     </list>
            /// </returns>
            public int Compare(DirectoryEntry x, DirectoryEntry y)
            {
                // x and y are dereferenced without a check, so a null entry throws; a null Path on
                // an entry sorts before any other path.
                return StringComparer.CurrentCultureIgnoreCase.Compare(x.Path, y.Path);
            }
        }
    }
}
