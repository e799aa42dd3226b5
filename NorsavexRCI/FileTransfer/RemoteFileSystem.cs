using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI.FileTransfer
{
    /// <summary>
    /// The files of the remote machine, reached through file transfer messages. Paths start
    /// with '/', which is the top. Each request waits for the answer with its RequestId, handed
    /// in through Process; Dispose fails what is still waiting.
    /// </summary>
    internal sealed class RemoteFileSystem : IFileSystem, IDisposable
    {
        public const string Top = "/";

        readonly Action<Message> send;
        readonly Dictionary<int, TaskCompletionSource<FileSystemMessage>> pending = new Dictionary<int, TaskCompletionSource<FileSystemMessage>>();
        int lastRequestId;
        bool disposed;

        public RemoteFileSystem(Action<Message> send)
        {
            this.send = send;
        }

        public string GetParent(string path)
        {
            if (string.IsNullOrEmpty(path) || path == Top)
                return null;
            var index = path.TrimEnd('/').LastIndexOf('/');
            return index <= 0 ? Top : path.Substring(0, index);
        }

        public string Combine(string folder, string name) => folder.TrimEnd('/') + "/" + name;

        public string GetName(string path) => path.Substring(path.TrimEnd('/').LastIndexOf('/') + 1);

        public Task<DirectoryEntry[]> ListAsync(string path)
        {
            return Request<ResponseDirectory, DirectoryEntry[]>(id => new RequestDirectory(id, path), answer => answer.Items.Select(item =>
            {
                var type = item.Type == FileSystemItemType.Directory ? DirectoryEntryType.Directory : DirectoryEntryType.File;
                return (DirectoryEntry)new RemoteFileEntry(Combine(path, item.Name), type, item.LastWriteTime.ToLocalTime(), item.Size, (int)type);
            }).ToArray());
        }

        public Task CreateFolderAsync(string path) => Request<FileOperationResult, bool>(id => new CreateFolder(id, path), _ => true);

        public Task RenameAsync(string path, string newPath) => Request<FileOperationResult, bool>(id => new RenameItem(id, path, newPath), _ => true);

        public Task DeleteAsync(string path) => Request<FileOperationResult, bool>(id => new DeleteItem(id, path), _ => true);

        public Task<byte[]> ReadAsync(string path, long offset, int count) => Request<FileData, byte[]>(id => new RequestFileData(id, path, offset, count), answer => answer.Data);

        public Task WriteAsync(string path, long offset, byte[] data) => Request<FileOperationResult, bool>(id => new WriteFileData(id, path, offset, data), _ => true);

        /// <summary>
        /// Completes the request the answer belongs to; answers to nothing are dropped.
        /// </summary>
        public void Process(FileSystemMessage answer)
        {
            TaskCompletionSource<FileSystemMessage> request;
            lock (pending)
            {
                if (!pending.TryGetValue(answer.RequestId, out request))
                    return;
                pending.Remove(answer.RequestId);
            }
            request.SetResult(answer);
        }

        public void Dispose()
        {
            TaskCompletionSource<FileSystemMessage>[] waiting;
            lock (pending)
            {
                disposed = true;
                waiting = pending.Values.ToArray();
                pending.Clear();
            }
            foreach (var request in waiting)
                request.SetException(new IOException("The file transfer session has ended."));
        }

        /// <summary>
        /// A FileOperationResult with an error fails the task with that error; an answer of
        /// another kind than TAnswer is a protocol fault.
        /// </summary>
        Task<TResult> Request<TAnswer, TResult>(Func<int, FileSystemMessage> create, Func<TAnswer, TResult> convert) where TAnswer : FileSystemMessage
        {
            var request = new TaskCompletionSource<FileSystemMessage>();
            int id;
            lock (pending)
            {
                if (disposed)
                    request.SetException(new IOException("The file transfer session has ended."));
                id = Interlocked.Increment(ref lastRequestId);
                if (!disposed)
                    pending.Add(id, request);
            }
            var result = request.Task.ContinueWith(t =>
            {
                var answer = t.Result;
                if (answer is FileOperationResult failure && failure.Error != null)
                    throw new IOException(failure.Error);
                if (!(answer is TAnswer expected))
                    throw new InvalidDataException("Unexpected answer " + answer + ".");
                return convert(expected);
            }, TaskContinuationOptions.ExecuteSynchronously);
            if (!disposed)
                send(create(id));
            return Unwrap(result);
        }

        /// <summary>
        /// Gives the inner exception of a failed continuation directly, not wrapped in another
        /// AggregateException layer.
        /// </summary>
        static Task<T> Unwrap<T>(Task<T> task)
        {
            var result = new TaskCompletionSource<T>();
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    result.SetException(t.Exception.InnerExceptions.Select(e => e is AggregateException a ? a.InnerException : e));
                else
                    result.SetResult(t.Result);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return result.Task;
        }
    }
}
