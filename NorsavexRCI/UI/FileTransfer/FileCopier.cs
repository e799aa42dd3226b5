using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norsavex.RCI.FileTransfer;

namespace Norsavex.RCI.UI.FileTransfer
{
    /// <summary>
    /// Copies or moves rows from one machine to a folder of the other, on the calling (worker)
    /// thread, waiting for each answer. Folders go with their content. A file that exists at
    /// the target asks the OverWriteQuestion; a failure asks whether to retry, skip or stop.
    /// Questions go through ask, which must show them on the UI thread.
    /// </summary>
    internal sealed class FileCopier
    {
        const int ChunkSize = 256 * 1024;

        readonly IFileSystem source;
        readonly IFileSystem target;
        readonly Func<string, MessageBoxButtons, DialogResult> ask;
        readonly Dictionary<string, HashSet<string>> targetNames = new Dictionary<string, HashSet<string>>();

        public FileCopier(IFileSystem source, IFileSystem target, Func<string, MessageBoxButtons, DialogResult> ask)
        {
            this.source = source;
            this.target = target;
            this.ask = ask;
        }

        sealed class Step
        {
            public string Source;
            public string Target;
            public bool IsFolder;
            public long Size;
            public int Top;
        }

        /// <summary>
        /// False when stopped (cancelled or answered Cancel/Abort). A moved row is deleted at the
        /// source only when everything in it was copied.
        /// </summary>
        public bool Run(IList<DirectoryEntry> items, string targetFolder, bool move, FileTransferProgress progress)
        {
            var steps = new List<Step>();
            for (var i = 0; i < items.Count; i++)
            {
                if (!Plan(items[i].Path, items[i].Type == DirectoryEntryType.Directory, items[i].Size, targetFolder, i, steps, progress))
                    return false;
            }
            progress.Init(steps.Count(s => !s.IsFolder), steps.Sum(s => s.Size));

            var incomplete = new HashSet<int>();
            foreach (var step in steps)
            {
                if (progress.Cancelled)
                    return false;
                var result = step.IsFolder ? CreateFolder(step) : CopyFile(step, progress);
                if (result == SendResult.Abort)
                    return false;
                if (result == SendResult.Ignore)
                    incomplete.Add(step.Top);
            }

            if (move)
            {
                for (var i = 0; i < items.Count; i++)
                {
                    if (!incomplete.Contains(i) && Do(() => source.DeleteAsync(items[i].Path), progress) == SendResult.Abort)
                        return false;
                }
            }
            return true;
        }

        bool Plan(string path, bool isFolder, long size, string targetFolder, int top, List<Step> steps, FileTransferProgress progress)
        {
            var step = new Step { Source = path, Target = target.Combine(targetFolder, source.GetName(path)), IsFolder = isFolder, Size = size, Top = top };
            steps.Add(step);
            if (!isFolder)
                return true;
            DirectoryEntry[] content = null;
            if (Do(() =>
            {
                content = Wait(source.ListAsync(path));
                return Task.FromResult(true);
            }, progress) != SendResult.Ok)
                return false;
            foreach (var entry in content)
            {
                if (!Plan(entry.Path, entry.Type == DirectoryEntryType.Directory, entry.Size, step.Target, top, steps, progress))
                    return false;
            }
            return true;
        }

        SendResult CreateFolder(Step step)
        {
            var folder = target.GetParent(step.Target);
            var name = target.GetName(step.Target);
            var result = SendResult.Ok;
            if (!GetTargetNames(folder).Contains(name))
            {
                result = Do(() => target.CreateFolderAsync(step.Target), null);
                if (result == SendResult.Ok)
                    GetTargetNames(folder).Add(name);
                targetNames[step.Target] = new HashSet<string>();
            }
            return result;
        }

        SendResult CopyFile(Step step, FileTransferProgress progress)
        {
            var folder = target.GetParent(step.Target);
            var name = target.GetName(step.Target);
            if (GetTargetNames(folder).Contains(name))
            {
                var answer = ask(RESX.OverWriteQuestion + Environment.NewLine + step.Target, MessageBoxButtons.YesNoCancel);
                if (answer == DialogResult.No)
                    return SendResult.Ignore;
                if (answer != DialogResult.Yes)
                    return SendResult.Abort;
            }
            var sent = 0L;
            var result = Do(() =>
            {
                progress.Add(-(int)sent);
                sent = 0;
                byte[] data;
                do
                {
                    data = Wait(source.ReadAsync(step.Source, sent, ChunkSize));
                    Wait(target.WriteAsync(step.Target, sent, data));
                    sent += data.Length;
                    progress.Add(data.Length);
                }
                while (data.Length == ChunkSize && !progress.Cancelled);
                return Task.FromResult(true);
            }, progress);
            if (progress.Cancelled)
            {
                // A file left half way is removed, so no partial copy stays at the target.
                if (sent < step.Size)
                    target.DeleteAsync(step.Target).ContinueWith(t => t.Exception);
                return SendResult.Abort;
            }
            if (result == SendResult.Ok)
            {
                GetTargetNames(folder).Add(name);
                progress.Add(step.Target);
            }
            return result;
        }

        HashSet<string> GetTargetNames(string folder)
        {
            if (!targetNames.TryGetValue(folder, out var names))
            {
                names = new HashSet<string>(Wait(target.ListAsync(folder)).Select(e => target.GetName(e.Path)));
                targetNames.Add(folder, names);
            }
            return names;
        }

        /// <summary>
        /// Runs an operation until it succeeds, or the user skips it or stops.
        /// </summary>
        SendResult Do(Func<Task> operation, FileTransferProgress progress)
        {
            while (true)
            {
                try
                {
                    Wait(operation());
                    return SendResult.Ok;
                }
                catch (Exception e) when (e is IOException || e is InvalidDataException)
                {
                    if (progress != null && progress.Cancelled)
                        return SendResult.Abort;
                    switch (AskOnError(e.Message))
                    {
                        case FileOperationContinue.Retry:
                            continue;
                        case FileOperationContinue.Continue:
                            return SendResult.Ignore;
                        default:
                            return SendResult.Abort;
                    }
                }
            }
        }

        FileOperationContinue AskOnError(string message)
        {
            switch (ask(message, MessageBoxButtons.AbortRetryIgnore))
            {
                case DialogResult.Retry:
                    return FileOperationContinue.Retry;
                case DialogResult.Ignore:
                    return FileOperationContinue.Continue;
                default:
                    return FileOperationContinue.Abort;
            }
        }

        internal static T Wait<T>(Task<T> task)
        {
            Wait((Task)task);
            return task.Result;
        }

        internal static void Wait(Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }
    }
}
