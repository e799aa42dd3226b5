using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    /// The files of this machine. The work is done at once, so the tasks come back completed.
    /// Where the system has drives (a backslash separator), the top lists them.
    /// </summary>
    internal sealed class LocalFileSystem : IFileSystem
    {
        static bool HasDrives => Path.DirectorySeparatorChar == '\\';

        public string GetParent(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            return Path.GetDirectoryName(path) ?? (HasDrives ? string.Empty : null);
        }

        public string Combine(string folder, string name) => Path.Combine(folder, name);

        public string GetName(string path) => Path.GetFileName(path);

        public Task<DirectoryEntry[]> ListAsync(string path)
        {
            return Run(() =>
            {
                if (string.IsNullOrEmpty(path) && HasDrives)
                    return DriveInfo.GetDrives().Select(d => new DirectoryEntry(d.Name, DirectoryEntryType.Directory, DateTime.MinValue, 0)).ToArray();
                var info = new DirectoryInfo(path);
                return info.GetDirectories().Select(d => new DirectoryEntry(d.FullName, DirectoryEntryType.Directory, d.LastWriteTime, 0))
                    .Concat(info.GetFiles().Select(f => new DirectoryEntry(f.FullName, DirectoryEntryType.File, f.LastWriteTime, f.Length)))
                    .ToArray();
            });
        }

        public Task CreateFolderAsync(string path)
        {
            return Run(() =>
            {
                if (Directory.Exists(path) || File.Exists(path))
                    throw new IOException(RESX.FolderAlreadyExistErrorMessage);
                Directory.CreateDirectory(path);
                return true;
            });
        }

        public Task RenameAsync(string path, string newPath)
        {
            return Run(() =>
            {
                if (Directory.Exists(path))
                    Directory.Move(path, newPath);
                else
                    File.Move(path, newPath);
                return true;
            });
        }

        public Task DeleteAsync(string path)
        {
            return Run(() =>
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
                return true;
            });
        }

        public Task<byte[]> ReadAsync(string path, long offset, int count)
        {
            return Run(() =>
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Position = offset;
                    var buffer = new byte[(int)Math.Max(0, Math.Min(count, stream.Length - offset))];
                    var read = 0;
                    while (read < buffer.Length)
                    {
                        var n = stream.Read(buffer, read, buffer.Length - read);
                        if (n == 0)
                            break;
                        read += n;
                    }
                    return read == buffer.Length ? buffer : buffer.Take(read).ToArray();
                }
            });
        }

        public Task WriteAsync(string path, long offset, byte[] data)
        {
            return Run(() =>
            {
                using (var stream = new FileStream(path, offset == 0 ? FileMode.Create : FileMode.Open, FileAccess.Write))
                {
                    stream.Position = offset;
                    stream.Write(data, 0, data.Length);
                }
                return true;
            });
        }

        /// <summary>
        /// Any failure of the work becomes an IOException with the system's message.
        /// </summary>
        static Task<T> Run<T>(Func<T> work)
        {
            var result = new TaskCompletionSource<T>();
            try
            {
                result.SetResult(work());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                result.SetException(e is IOException ? e : new IOException(e.Message, e));
            }
            return result.Task;
        }
    }
}
