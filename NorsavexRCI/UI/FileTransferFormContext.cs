using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.RCI.FileTransfer;
using Norsavex.RCI.UI.FileTransfer;
using Norsavex.Windows.Forms;
using ListView = Norsavex.Windows.Forms.ListView;

namespace Norsavex.RCI.UI
{
    /// <summary>
    /// The file transfer window: this machine on the left, the remote one on the right. The
    /// commands act on the rows selected in the pane whose list has the focus; Copy and Move send
    /// them to the folder shown in the other pane, with the progress window.
    /// </summary>
    internal sealed class FileTransferFormContext
    {
        readonly IServiceProvider serviceProvider;
        readonly ICommandController create;
        readonly ICommandController copy;
        readonly ICommandController move;
        readonly ICommandController rename;
        readonly ICommandController delete;
        FileTransferPanel active;

        public FileTransferFormContext(IServiceProvider sp, IFileSystem local, string localFolder, IFileSystem remote)
        {
            serviceProvider = sp;
            Ask = (owner, text, buttons) => MessageBox.Show(owner, text, RESX.FileTransferFormCaption, buttons,
                buttons == MessageBoxButtons.OK || buttons == MessageBoxButtons.AbortRetryIgnore ? MessageBoxIcon.Error : MessageBoxIcon.Question);
            AskName = (caption, name) => ItemNameForm.Ask(Owner, caption, name);

            Local = new FileTransferPanel(local, ShowError);
            Remote = new FileTransferPanel(remote, ShowError);
            active = Local;
            Local.SelectedChanged += (s, e) => UpdateCommands();
            Remote.SelectedChanged += (s, e) => UpdateCommands();

            var ccm = ServiceProvider.GetService<ICommandControllerManager>(sp);
            create = ccm.InitCommandController(AppCommands.Create, ExecCreate, true);
            copy = ccm.InitCommandController(AppCommands.Copy, p => ExecTransfer(false));
            move = ccm.InitCommandController(AppCommands.Move, p => ExecTransfer(true));
            rename = ccm.InitCommandController(AppCommands.Rename, ExecRename);
            delete = ccm.InitCommandController(AppCommands.Delete, ExecDelete);

            Local.Load(localFolder);
            Remote.Load(RemoteFileSystem.Top);
        }

        public FileTransferPanel Local { get; }

        public FileTransferPanel Remote { get; }

        /// <summary>
        /// The pane the commands act on.
        /// </summary>
        public FileTransferPanel Active => active;

        public string Title => RESX.FileTransferFormCaption;

        public IList<ListViewColumnPrototype> Columns { get; } = new[]
        {
            new ListViewColumnPrototype(nameof(DirectoryEntry.Name), RESX.NameColumnCaption),
            new ListViewColumnPrototype(nameof(DirectoryEntry.StringSize), RESX.SizeColumnCaption),
            new ListViewColumnPrototype(nameof(DirectoryEntry.Description), RESX.TypeColumnCaption),
            new ListViewColumnPrototype(nameof(DirectoryEntry.StringLastModified), RESX.LastModifiedColumnCaption),
        };

        public IImageProvider ImageProvider { get; } = new DirectoryEntryImageProvider();

        /// <summary>
        /// Shows a message box over the given window; replaced by tests.
        /// </summary>
        internal Func<IWin32Window, string, MessageBoxButtons, DialogResult> Ask { get; set; }

        /// <summary>
        /// Asks for a name with the given caption and first text; null when cancelled.
        /// </summary>
        internal Func<string, string, string> AskName { get; set; }

        IWin32Window Owner => ServiceProvider.GetService<IWindowSite>(serviceProvider).Window;

        FileTransferPanel Other => active == Local ? Remote : Local;

        public void Activate(FileTransferPanel panel)
        {
            active = panel;
            UpdateCommands();
        }

        void OnLocalEnter(object sender, EventArgs e) => Activate(Local);

        void OnRemoteEnter(object sender, EventArgs e) => Activate(Remote);

        void OnLocalSelectionChanged(object sender, EventArgs e)
        {
            Local.Select(((ListView)sender).SelectedItems);
        }

        void OnRemoteSelectionChanged(object sender, EventArgs e)
        {
            Remote.Select(((ListView)sender).SelectedItems);
        }

        void OnLocalItemDoubleClick(object sender, ListViewItemEventArgs e) => Local.Open(e.Item as DirectoryEntry);

        void OnRemoteItemDoubleClick(object sender, ListViewItemEventArgs e) => Remote.Open(e.Item as DirectoryEntry);

        public void OnRefresh(object sender, EventArgs e)
        {
            Local.Refresh();
            Remote.Refresh();
        }

        public void OnDisconnect(object sender, EventArgs e)
        {
            ServiceProvider.GetService<IWindowSite>(serviceProvider).Close();
        }

        void UpdateCommands()
        {
            var count = active.Selected.Count;
            copy.IsReady = move.IsReady = delete.IsReady = count > 0;
            rename.IsReady = count == 1;
        }

        void ShowError(string message) => Ask(Owner, message, MessageBoxButtons.OK);

        /// <summary>
        /// A name already used in the folder shows FolderAlreadyExistErrorMessage.
        /// </summary>
        void ExecCreate(object param)
        {
            var panel = active;
            var name = AskName(RESX.CreateFolderFormCaption, RESX.DefaultFolderName);
            if (string.IsNullOrEmpty(name))
                return;
            if (Exists(panel, name))
            {
                ShowError(RESX.FolderAlreadyExistErrorMessage);
                return;
            }
            var path = panel.FileSystem.Combine(panel.Path, name);
            Finish(panel, panel.FileSystem.CreateFolderAsync(path), DirectoryChangeType.Create, null, path);
        }

        void ExecRename(object param)
        {
            var panel = active;
            var entry = panel.Selected.Single();
            var old = panel.FileSystem.GetName(entry.Path);
            var name = AskName(RESX.RenameCommandCaption, old);
            if (string.IsNullOrEmpty(name) || name == old)
                return;
            if (Exists(panel, name))
            {
                ShowError(RESX.FolderAlreadyExistErrorMessage);
                return;
            }
            var path = panel.FileSystem.Combine(panel.Path, name);
            Finish(panel, panel.FileSystem.RenameAsync(entry.Path, path), DirectoryChangeType.Rename, entry.Path, path);
        }

        void ExecDelete(object param)
        {
            var panel = active;
            Task done = Task.FromResult(true);
            foreach (var entry in panel.Selected)
            {
                var path = entry.Path;
                done = done.ContinueWith(t => t.IsFaulted ? t : panel.FileSystem.DeleteAsync(path), TaskContinuationOptions.ExecuteSynchronously).Unwrap();
            }
            Finish(panel, done, DirectoryChangeType.Delete, panel.Selected.FirstOrDefault()?.Path, null);
        }

        static bool Exists(FileTransferPanel panel, string name)
            => panel.Items.Any(e => e != DirectoryEntry.Parent && string.Equals(panel.FileSystem.GetName(e.Path), name, StringComparison.OrdinalIgnoreCase));

        void Finish(FileTransferPanel panel, Task operation, DirectoryChangeType type, string old, string @new)
        {
            operation.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    ShowError(t.Exception.InnerException.Message);
                panel.NotifyChange(type, old, @new);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Runs the copy on a worker thread while the progress window is shown; its questions
        /// come back to this thread. Both panes are listed again afterwards.
        /// </summary>
        void ExecTransfer(bool isMove)
        {
            var source = active;
            var target = Other;
            var items = source.Selected.ToArray();
            var progress = new FileTransferProgress(0, 0, null);
            string failure = null;
            using (var form = new FileTransferProgressForm())
            {
                form.AssignContext(new FileTransferProgressFormContext(progress, form, isMove ? RESX.MoveTitle : RESX.CopyTitle));
                var synchronizeInvoke = form.GetService<ISynchronizeInvoke>();
                var copier = new FileCopier(source.FileSystem, target.FileSystem,
                    (text, buttons) => synchronizeInvoke.Invoke(new Func<DialogResult>(() => Ask(form, text, buttons)), null) as DialogResult? ?? DialogResult.Cancel);
                form.Shown += (s, e) => new Thread(() =>
                {
                    var done = false;
                    try
                    {
                        done = copier.Run(items, target.Path, isMove, progress);
                    }
                    catch (Exception ex)
                    {
                        failure = ex.Message;
                    }
                    finally
                    {
                        progress.Complete(!done);
                    }
                }) { IsBackground = true, Name = "File transfer" }.Start();
                form.ShowDialog(Owner);
            }
            if (failure != null)
                ShowError(failure);
            source.Refresh();
            target.Refresh();
        }
    }
}
