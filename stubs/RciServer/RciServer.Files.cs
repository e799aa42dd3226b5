// RciServer: the remote machine's files. A file transfer session sees the folder given as
// RemoteFolder (the third argument on the command line) as the top '/' of the remote machine.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Norsavex.RCI.FileTransfer;
using Norsavex.RCI.Protocol;
using Message = Norsavex.RCI.Protocol.Message;

namespace Norsavex.RCI.Stubs
{
    public sealed partial class RciServer
    {
        private const int MaxFileData = 4 << 20;

        /// <summary>
        /// The remote machine's file work is the client's own work on local files.
        /// </summary>
        private readonly LocalFileSystem files = new LocalFileSystem();

        /// <summary>
        /// The real folder served as the remote machine's files; null shares none.
        /// </summary>
        public string RemoteFolder { get; set; }

        /// <summary>
        /// Each request gets one answer with its RequestId: what it asked for, or a
        /// FileOperationResult (with the reason when it failed).
        /// </summary>
        private Message AnswerFiles(FileSystemMessage request)
        {
            try
            {
                switch (request)
                {
                    case RequestDirectory list:
                        var info = new DirectoryInfo(GetLocalPath(list.Path));
                        return new ResponseDirectory(request.RequestId,
                            info.GetDirectories().Select(d => new FileSystemItem(d.Name, FileSystemItemType.Directory, d.LastWriteTimeUtc, 0))
                                .Concat(info.GetFiles().Select(f => new FileSystemItem(f.Name, FileSystemItemType.File, f.LastWriteTimeUtc, f.Length)))
                                .ToArray());
                    case CreateFolder create:
                        var folder = GetLocalPath(create.Path);
                        if (Directory.Exists(folder) || File.Exists(folder))
                            throw new IOException("A file or folder with this name already exists.");
                        Directory.CreateDirectory(folder);
                        break;
                    case RenameItem rename:
                        var from = GetLocalPath(rename.Path);
                        var to = GetLocalPath(rename.NewPath);
                        if (Directory.Exists(to) || File.Exists(to))
                            throw new IOException("A file or folder with this name already exists.");
                        Wait(files.RenameAsync(from, to));
                        break;
                    case DeleteItem delete:
                        var path = GetLocalPath(delete.Path);
                        if (!Directory.Exists(path) && !File.Exists(path))
                            throw new FileNotFoundException("The file or folder does not exist.");
                        Wait(files.DeleteAsync(path));
                        break;
                    case RequestFileData read:
                        var data = files.ReadAsync(GetLocalPath(read.Path), read.Offset, Math.Min(read.Count, MaxFileData));
                        return new FileData(request.RequestId, Wait(data));
                    case WriteFileData write:
                        Wait(files.WriteAsync(GetLocalPath(write.Path), write.Offset, write.Data));
                        break;
                    default:
                        return null;
                }
                return new FileOperationResult(request.RequestId, null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return new FileOperationResult(request.RequestId, e.Message);
            }
        }

        /// <summary>
        /// LocalFileSystem's tasks come back completed; a failed one throws its own exception.
        /// </summary>
        private static void Wait(Task task) => task.GetAwaiter().GetResult();

        private static T Wait<T>(Task<T> task) => task.GetAwaiter().GetResult();

        /// <summary>
        /// '/' and '\' both part names; ".." and "." are refused, so nothing outside the folder
        /// is reached.
        /// </summary>
        private string GetLocalPath(string path)
        {
            if (RemoteFolder == null)
                throw new IOException("The remote machine shares no folder.");
            var names = (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Any(n => n == ".." || n == "."))
                throw new ArgumentException("Invalid path " + path + ".");
            return Path.Combine(new[] { Path.GetFullPath(RemoteFolder) }.Concat(names).ToArray());
        }
    }
}
