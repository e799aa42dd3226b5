using System.Threading.Tasks;

namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    /// One machine's files as the file transfer window sees them. Every call returns a task that
    /// fails with an IOException carrying the machine's reason.
    /// </summary>
    internal interface IFileSystem
    {
        /// <summary>
        /// The folder above path; null at the top.
        /// </summary>
        string GetParent(string path);

        string Combine(string folder, string name);

        string GetName(string path);

        /// <summary>
        /// The folders and files in path, with full paths.
        /// </summary>
        Task<DirectoryEntry[]> ListAsync(string path);

        Task CreateFolderAsync(string path);

        Task RenameAsync(string path, string newPath);

        /// <summary>
        /// A folder goes with its content.
        /// </summary>
        Task DeleteAsync(string path);

        /// <summary>
        /// Up to count bytes from offset; fewer mean the end of the file.
        /// </summary>
        Task<byte[]> ReadAsync(string path, long offset, int count);

        /// <summary>
        /// Offset 0 creates the file or empties an existing one.
        /// </summary>
        Task WriteAsync(string path, long offset, byte[] data);
    }
}
