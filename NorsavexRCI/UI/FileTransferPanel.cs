using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Norsavex.ComponentModel;
using Norsavex.RCI.FileTransfer;

namespace Norsavex.RCI.UI
{
    /// <summary>
    /// One pane of the file transfer window: the folder shown on one machine, its rows (the
    /// parent row first, unless at the top) and the rows the user selected.
    /// </summary>
    internal sealed class FileTransferPanel : NotifyPropertyChangedImpl, IDirectoryChangesListener
    {
        static readonly PropertyChangedEventArgs PathChangedEventArgs = new PropertyChangedEventArgs(nameof(Path));
        static readonly PropertyChangedEventArgs ItemsChangedEventArgs = new PropertyChangedEventArgs(nameof(Items));
        static readonly PropertyChangedEventArgs CountTextChangedEventArgs = new PropertyChangedEventArgs(nameof(CountText));

        readonly Action<string> showError;
        string path;
        IList<DirectoryEntry> items = new DirectoryEntry[0];
        string countText;
        int loading;

        public FileTransferPanel(IFileSystem fileSystem, Action<string> showError)
        {
            FileSystem = fileSystem;
            this.showError = showError;
        }

        public IFileSystem FileSystem { get; }

        public string Path
        {
            get { return path; }
            private set { CompareExchange(ref path, value, Comparand.CompareString, PathChangedEventArgs); }
        }

        public IList<DirectoryEntry> Items
        {
            get { return items; }
            private set { CompareExchange(ref items, value, (a, b) => ReferenceEquals(a, b), ItemsChangedEventArgs); }
        }

        public string CountText
        {
            get { return countText; }
            private set { CompareExchange(ref countText, value, Comparand.CompareString, CountTextChangedEventArgs); }
        }

        /// <summary>
        /// The selected rows without the parent row.
        /// </summary>
        public IList<DirectoryEntry> Selected { get; private set; } = new DirectoryEntry[0];

        /// <summary>
        /// True while a listing is awaited.
        /// </summary>
        public bool IsLoading => loading != 0;

        public event EventHandler SelectedChanged;

        public void Select(IEnumerable<object> selected)
        {
            Selected = selected.OfType<DirectoryEntry>().Where(e => e != DirectoryEntry.Parent).ToArray();
            SelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lists folder; the rows change when the answer comes, and a failure keeps the old rows
        /// and shows the reason.
        /// </summary>
        public void Load(string folder)
        {
            loading++;
            FileSystem.ListAsync(folder).ContinueWith(t =>
            {
                loading--;
                if (t.IsFaulted)
                {
                    showError(t.Exception.InnerException.Message);
                    return;
                }
                var rows = t.Result.OrderBy(e => e, DirectoryEntry.Comparer).ToList();
                if (FileSystem.GetParent(folder) != null)
                    rows.Insert(0, DirectoryEntry.Parent);
                Path = folder;
                Items = rows;
                CountText = RESX.FileSystemItemCountCaption + ": " + t.Result.Length;
                Select(Enumerable.Empty<object>());
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        public void Refresh() => Load(Path);

        /// <summary>
        /// The parent row goes one folder up, a folder row enters it; a file row does nothing.
        /// </summary>
        public void Open(DirectoryEntry entry)
        {
            if (entry == DirectoryEntry.Parent)
            {
                var parent = FileSystem.GetParent(Path);
                if (parent != null)
                    Load(parent);
            }
            else if (entry != null && entry.Type == DirectoryEntryType.Directory)
                Load(entry.Path);
        }

        /// <summary>
        /// A change inside the folder shown reloads it.
        /// </summary>
        public void NotifyChange(DirectoryChangeType type, string old, string @new)
        {
            if ((old != null && FileSystem.GetParent(old) == Path) || (@new != null && FileSystem.GetParent(@new) == Path))
                Refresh();
        }
    }
}
