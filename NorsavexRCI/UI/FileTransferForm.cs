/*
 * Tracks the state of a file transfer and raises an event whenever a tracked value changes. The
 * state covers the expected file count, total and sent bytes, percent done, the distinct paths
 * created so far, and cancellation. The transfer code reports bytes and paths through the two Add
 * overloads. It calls Init to start a new phase and Complete to finish. Abort runs the caller's
 * callback. The form builds its layout from data keyed to its type.
 */
using System;
using System.Collections.Generic;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
    internal sealed class FileTransferProgress
    {
        /// <summary>
        /// Holds the distinct paths passed to Add(string); its size is what Current reports.
        /// </summary>
        readonly List<string> created = new List<string>();

        /// <summary>
        /// The tracker starts out abortable. If abort is null, Abort only sets Cancelled.
        /// </summary>
        public FileTransferProgress(int count, long total, Action abort)
        {
            Count = count;
            Total = total;
            abortAction = abort;
            canAbort = true;
        }

        readonly Action abortAction;

        bool canAbort;

        public bool CanAbort
        {
            get { return canAbort; }
            set
            {
                // CanAbortChanged fires only when the value actually changes.
                if (canAbort != value)
                {
                    canAbort = value;
                    OnCanAbortChanged(EventArgs.Empty);
                }
            }
        }

        public int Count { get; private set; }

        public bool Cancelled { get; private set; }

        public void Abort()
        {
            // The abort callback runs at most once, even on repeated calls. It does not run at all
            // once Complete(true) has set Cancelled.
            if (!Cancelled)
            {
                Cancelled = true;
                abortAction?.Invoke();
            }
        }

        /// <summary>
        /// Complete(false) leaves Cancelled as it was, and Completed fires in both cases.
        /// </summary>
        public void Complete(bool aborted)
        {
            if (aborted)
            {
                Cancelled = true;
            }
            OnCompleted(EventArgs.Empty);
        }

        public int Current
        {
            get { return created.Count; }
        }

        void OnCurrentChanged(EventArgs e)
        {
            currentChanged?.Invoke(this, e);
        }

        EventHandler currentChanged;
        public event EventHandler CurrentChanged
        {
            add { currentChanged += value; }
            remove { currentChanged -= value; }
        }

        public long Total { get; private set; }

        long sent;
        public long Sent
        {
            get { return sent; }
        }

        int progress;
        public int Progress
        {
            get { return progress; }
            private set
            {
                if (progress != value)
                {
                    progress = value;
                    OnProgressChanged(EventArgs.Empty);
                }
            }
        }

        void OnProgressChanged(EventArgs e)
        {
            progressChanged?.Invoke(this, e);
        }

        EventHandler progressChanged;
        public event EventHandler ProgressChanged
        {
            add { progressChanged += value; }
            remove { progressChanged -= value; }
        }

        public void Add(int value)
        {
            sent += value;
            // When Total is zero, bytes still accumulate, but Progress keeps its previous value.
            if (Total != 0)
            {
                // The percentage uses long arithmetic before narrowing, so 512 sent of 2048 total
                // gives 25. ProgressChanged fires only when the rounded-down percent moves.
                Progress = (int)(100 * sent / Total);
            }
        }

        public void Add(string path)
        {
            // Duplicate paths are ignored, so Current and CurrentChanged count each path once.
            if (!created.Contains(path))
            {
                created.Add(path);
                OnCurrentChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Init resets Count, Total and Progress but keeps Sent and the created paths.
        /// </summary>
        public void Init(int count, long total)
        {
            Count = count;
            Total = total;
            // ProgressChanged fires here only if Progress was nonzero, while Initialized always
            // fires.
            Progress = 0;
            OnInitialized(EventArgs.Empty);
        }

        void OnInitialized(EventArgs e)
        {
            initialized?.Invoke(this, e);
        }

        EventHandler initialized;
        public event EventHandler Initialized
        {
            add { initialized += value; }
            remove { initialized -= value; }
        }

        void OnCompleted(EventArgs e)
        {
            completed?.Invoke(this, e);
        }

        EventHandler completed;
        public event EventHandler Completed
        {
            add { completed += value; }
            remove { completed -= value; }
        }

        void OnCanAbortChanged(EventArgs e)
        {
            canAbortChanged?.Invoke(this, e);
        }

        EventHandler canAbortChanged;
        public event EventHandler CanAbortChanged
        {
            add { canAbortChanged += value; }
            remove { canAbortChanged -= value; }
        }
    }

    internal sealed class FileTransferForm : FormBase
    {
        /// <summary>
        /// The form adds no behavior of its own; its layout comes from a provider keyed to this
        /// type.
        /// </summary>
        public FileTransferForm()
            : base(new LayoutDataProvider(typeof(FileTransferForm), null))
        {
        }
    }
}
