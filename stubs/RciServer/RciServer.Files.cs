// RciServer: the remote machine's files. A file transfer session sees the folder given as
// RemoteFolder (the third argument on the command line) as the top '/' of the remote machine.
using System;
using System.IO;
using System.Linq;
using Norsavex.RCI.Protocol;
using Message = Norsavex.RCI.Protocol.Message;

namespace Norsavex.RCI.Stubs
{
    public sealed partial class RciServer
    {
        private const int MaxFileData = 4 << 20;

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
                        if (Directory.Exists(from))
                            Directory.Move(from, to);
                        else
                            File.Move(from, to);
                        break;
                    case DeleteItem delete:
                        var path = GetLocalPath(delete.Path);
                        if (Directory.Exists(path))
                            Directory.Delete(path, true);
                        else if (File.Exists(path))
                            File.Delete(path);
                        else
                            throw new FileNotFoundException("The file or folder does not exist.");
                        break;
                    case RequestFileData read:
                        using (var stream = new FileStream(GetLocalPath(read.Path), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            stream.Position = read.Offset;
                            var buffer = new byte[Math.Max(0, Math.Min(Math.Min(read.Count, MaxFileData), stream.Length - read.Offset))];
                            var done = 0;
                            int n;
                            while (done < buffer.Length && (n = stream.Read(buffer, done, buffer.Length - done)) > 0)
                                done += n;
                            return new FileData(request.RequestId, done == buffer.Length ? buffer : buffer.Take(done).ToArray());
                        }
                    case WriteFileData write:
                        using (var stream = new FileStream(GetLocalPath(write.Path), write.Offset == 0 ? FileMode.Create : FileMode.Open, FileAccess.Write))
                        {
                            stream.Position = write.Offset;
                            stream.Write(write.Data, 0, write.Data.Length);
                        }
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
