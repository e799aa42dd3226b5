/*
 * Binds a running file transfer to a progress form by subscribing to the transfer's events and
 * republishing them as property-change notifications for FileProgress, Current, Count and a
 * byte-count caption. Each handler switches to the UI thread through the ISynchronizeInvoke
 * service when needed before touching properties or the cancel command. The cancel command aborts
 * the transfer, and its readiness follows the transfer's abort ability. When the transfer
 * completes, a flag is set and the window site is closed; until then, a user close is turned into
 * a cancel request.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Norsavex.RCI.UI
{
    using Norsavex.ComponentModel;
    using Norsavex.Windows.Forms;

    class FileTransferProgressFormContext : NotifyPropertyChangedImpl
    {
        /// <summary>
        /// Cached event args, so each notification reuses one instance instead of allocating a new
        /// one.
        /// </summary>
        static readonly PropertyChangedEventArgs FileProgressChangedEventArgs = new PropertyChangedEventArgs(nameof(FileProgress));
        static readonly PropertyChangedEventArgs CurrentCaptionChangedEventArgs = new PropertyChangedEventArgs(nameof(CurrentCaption));
        static readonly PropertyChangedEventArgs CurrentChangedEventArgs = new PropertyChangedEventArgs(nameof(Current));
        static readonly PropertyChangedEventArgs CountChangedEventArgs = new PropertyChangedEventArgs(nameof(Count));

        readonly ICommandController cancel;

        readonly FileTransferProgress fileProgress;

        readonly IServiceProvider serviceProvider;
        readonly ISynchronizeInvoke synchronizeInvoke;

        /// <summary>
        /// 0 until the Completed event fires, then 1; OnFormClosing reads it to decide whether a
        /// user close must be held back.
        /// </summary>
        int completed;

        string currentCaption;

        public FileTransferProgressFormContext(FileTransferProgress fileProgress, IServiceProvider sp, string title)
        {
            this.fileProgress = fileProgress;

            serviceProvider = sp;
            // Resolved once here because every progress handler needs it to reach the UI thread.
            synchronizeInvoke = ServiceProvider.GetService<ISynchronizeInvoke>(sp);

            // Written to the field directly, so construction raises no change notification.
            currentCaption = GetCurrentCaptionCore();

            Title = title;

            // The command starts enabled only if the transfer can abort now; ExecCancel runs when
            // it is executed.
            cancel = ServiceProvider.GetService<ICommandControllerManager>(sp).InitCommandController(AppCommands.Cancel, ExecCancel, fileProgress.CanAbort, null);

            // Subscribing last means no handler runs before the cancel command and the caption
            // exist.
            WireProgressEvent(true);
        }

        /// <summary>
        /// True unless the transfer was cancelled, including by a user close.
        /// </summary>
        public bool Result => !fileProgress.Cancelled;

        public string Title { get; }

        public int FileProgress => fileProgress.Progress;
        public int Count => fileProgress.Count;
        public int Current => fileProgress.Current;

        public string CurrentCaption
        {
            get { return currentCaption; }
            private set { CompareExchange(ref currentCaption, value, Comparand.Compare, CurrentCaptionChangedEventArgs); }
        }

        string GetCurrentCaptionCore()
        {
            // Sent and Total are byte counts turned into text by Shared.Bytes2String and passed to
            // the resource pattern as its first and second format arguments.
            return string.Format(RESX.ProgressPattern, Shared.Bytes2String(fileProgress.Sent), Shared.Bytes2String(fileProgress.Total));
        }

        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close before completion is cancelled and becomes an abort request, so the
            // form stays open until the transfer ends. Once completed is 1, or for any other close
            // reason, the close goes through.
            if (e.CloseReason == CloseReason.UserClosing && completed == 0)
            {
                e.Cancel = true;
                ExecCancel(null);
            }
        }

        void WireProgressEvent(bool wire)
        {
            if (wire)
            {
                fileProgress.CurrentChanged += Progress_CurrentChanged;
                fileProgress.ProgressChanged += FileProgress_ProgressChanged;
                fileProgress.Initialized += FileProgress_Initialized;
                fileProgress.Completed += FileProgress_Completed;
                fileProgress.CanAbortChanged += FileProgress_CanAbortChanged;
            }
            else
            {
                fileProgress.CurrentChanged -= Progress_CurrentChanged;
                fileProgress.ProgressChanged -= FileProgress_ProgressChanged;
                fileProgress.Initialized -= FileProgress_Initialized;
                fileProgress.Completed -= FileProgress_Completed;
                fileProgress.CanAbortChanged -= FileProgress_CanAbortChanged;
            }
        }

        void ExecCancel(object param)
        {
            // Skips a transfer that is already cancelled or cannot abort, so repeated close
            // attempts abort only once. Disabling the command first blocks further clicks while
            // the abort runs.
            if (fileProgress.Cancelled == false && fileProgress.CanAbort)
            {
                cancel.IsReady = false;
                fileProgress.Abort();
            }
        }

        /// <summary>
        /// Only ProgressChanged passes true, because only then does FileProgress change;
        /// Initialized and CurrentChanged refresh the caption, Current and Count.
        /// </summary>
        void UpdateCaption(bool changed)
        {
            CurrentCaption = GetCurrentCaptionCore();
            if (changed) OnPropertyChanged(FileProgressChangedEventArgs);
            else
            {
                OnPropertyChanged(CurrentChangedEventArgs);
                OnPropertyChanged(CountChangedEventArgs);
            }
        }

        void FileProgress_CanAbortChanged(object sender, EventArgs e)
        {
            // Read on the raising thread and captured, so the UI thread applies the value seen
            // when the event fired.
            var canAbort = fileProgress.CanAbort;
            if (synchronizeInvoke.InvokeRequired)
                synchronizeInvoke.Invoke(new Action(() => { cancel.IsReady = canAbort; }), null);
            else
                cancel.IsReady = canAbort;
        }

        void FileProgress_Completed(object sender, EventArgs e)
        {
            // Set before closing so that the close this handler triggers passes OnFormClosing.
            Interlocked.Exchange(ref completed, 1);

            var site = ServiceProvider.GetService<IWindowSite>(serviceProvider);

            if (synchronizeInvoke.InvokeRequired)
                synchronizeInvoke.Invoke(new Action(() => { site.Close(); }), null);
            else
                site.Close();
        }

        void FileProgress_Initialized(object sender, EventArgs e)
        {
            if (synchronizeInvoke.InvokeRequired)
                synchronizeInvoke.Invoke(new Action(() => { UpdateCaption(false); }), null);
            else
                UpdateCaption(false);
        }

        void FileProgress_ProgressChanged(object sender, EventArgs e)
        {
            if (synchronizeInvoke.InvokeRequired)
                synchronizeInvoke.Invoke(new Action(() => { UpdateCaption(true); }), null);
            else
                UpdateCaption(true);
        }

        void Progress_CurrentChanged(object sender, EventArgs e)
        {
            if (synchronizeInvoke.InvokeRequired)
                synchronizeInvoke.Invoke(new Action(() => { UpdateCaption(false); }), null);
            else
                UpdateCaption(false);
        }
    }
}
