using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Norsavex.RCI.AppInWinlogon
{
    sealed class InputDesktopInvoker : IDisposable
    {
        private ManualResetEvent stop;
        private ManualResetEvent hasMethod;
        private ManualResetEvent exit;

        private readonly Queue<Action> methods;
        private readonly NativeMethods.WinEventProc hookProc;
        private Thread worker;

        /// <summary>
        /// Builds the queue and the events, then starts the thread that watches for desktop
        /// switches. The worker that runs queued actions starts only when Start is called.
        /// </summary>
        public InputDesktopInvoker()
        {
            // Starts signalled, so a worker stops at once if none has been started through Start.
            this.stop = new ManualResetEvent(true);
            this.hasMethod = new ManualResetEvent(false);
            this.exit = new ManualResetEvent(false);
            this.methods = new Queue<Action>();
            // Kept in a field so the delegate given to the native hook is not garbage collected
            // while the hook can still call it.
            this.hookProc = this.WinEventProcImpl;

            // This thread stays alive until Dispose sets exit, because it owns the hook.
            var thread = new Thread(this.DoListenSwitchEvent) { Name = "Listen switch desktop thread" };

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
        /// <summary>
        /// Queues an action to run in order on the worker thread and wakes the worker. Actions
        /// queued while no worker runs wait for the next Start.
        /// </summary>
        public void Invoke(Action method)
        {
            lock (this.methods)
            {
                this.methods.Enqueue(method);
            }

            this.hasMethod.Set();
        }
        /// <summary>
        /// Throws if a worker is already running. A new worker attaches itself to the current input
        /// desktop before it runs any queued action.
        /// </summary>
        public void Start()
        {
            if (this.worker == null)
            {
                // Must be reset before the new thread waits on it, or the thread would see the old
                // stop signal and exit at once.
                this.stop.Reset();

                this.worker = new Thread(this.DoInvoke) { Name = "Input worker thread" };
                this.worker.SetApartmentState(ApartmentState.STA);
                this.worker.Start();

                return;
            }

            throw new InvalidOperationException();
        }
        /// <summary>
        /// Throws if no worker is running. Waits for the worker to finish its current batch of
        /// actions.
        /// </summary>
        public void Stop()
        {
            if (this.worker != null)
            {
                this.stop.Set();
                this.worker.Join();
                this.worker = null;

                return;
            }

            throw new InvalidOperationException();
        }
        /// <summary>
        /// Setting exit lets the listener thread leave its wait and remove the hook.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                using (this.exit)
                {
                    this.exit.Set();
                    this.exit = null;
                }

                using (this.stop)
                {
                    this.stop = null;
                }

                using (this.hasMethod)
                {
                    this.hasMethod = null;
                }
            }
        }
        /// <summary>
        /// Runs on the worker thread. It is bound to the input desktop first, so queued actions act
        /// on that desktop.
        /// </summary>
        private void DoInvoke()
        {
            this.SwitchDesktop();

            // WaitAny returns the lowest signalled index, so stop at index 0 wins over pending
            // work. Only index 1, a queued action, keeps the loop going.
            while (WaitHandle.WaitAny(new WaitHandle[] { stop, hasMethod }) > 0)
            {
                while (this.methods.Count > 0)
                {
                    Action method = null;

                    lock (methods)
                    {
                        method = this.methods.Dequeue();
                    }

                    method();
                }

                // Cleared only after the queue is drained, so a later Invoke sets it again and
                // wakes the worker.
                this.hasMethod.Reset();
            }
        }
        /// <summary>
        /// Binds this thread to the input desktop before installing the hook.
        /// </summary>
        private void DoListenSwitchEvent()
        {
            this.SwitchDesktop();

            // The hook handle is released in the finally block, so an exit or an exception always
            // unhooks it.
            IntPtr hook = NativeMethods.SetWinEventHook(32u, 32u, Process.GetCurrentProcess().MainModule.BaseAddress, this.hookProc, 0, 0, 0);

            try
            {
                // Blocks until Dispose sets exit. Hook callbacks are handled on this thread while
                // it waits.
                this.exit.WaitOne();
            }
            finally
            {
                NativeMethods.UnhookWinEvent(hook);
            }
        }
        /// <summary>
        /// Moves the calling thread to the desktop that currently receives input. Throws if that
        /// desktop cannot be opened.
        /// </summary>
        private void SwitchDesktop()
        {
            IntPtr tmp = NativeMethods.GetThreadDesktop((uint)NativeMethods.GetCurrentThreadId());
            IntPtr cur = NativeMethods.OpenInputDesktop(0, false, NativeMethods.DesktopAccessRights.GenericAll);

            if (cur != IntPtr.Zero)
            {
                try
                {
                    // The call is skipped when the thread is already on the input desktop.
                    if (tmp != cur)
                    {
                        NativeMethods.SetThreadDesktop(cur);
                    }
                }
                finally
                {
                    // The opened handle is closed in every case. The thread stays bound to the
                    // desktop it was set to.
                    NativeMethods.CloseDesktop(cur);
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// On the hooked event, the worker is restarted so that a new thread binds to the new input
        /// desktop. If the input desktop cannot be opened, nothing is done.
        /// </summary>
        private void WinEventProcImpl(IntPtr hWinEventHook, uint @event, IntPtr hwnd, uint idObject, int idChild, uint idEventThread, uint dwmsEventTime)
        {
            if (@event == 32u)
            {
                // Opened only to check that the new input desktop is reachable before the restart.
                IntPtr cur = NativeMethods.OpenInputDesktop(0, false, NativeMethods.DesktopAccessRights.GenericAll);

                if (cur != IntPtr.Zero)
                {
                    try
                    {
                        // Stop throws if no worker is running, so a desktop switch before Start
                        // raises an exception here.
                        this.Stop();
                        this.Start();
                    }
                    finally
                    {
                        NativeMethods.CloseDesktop(cur);
                    }
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// Disposing does not stop a running worker; call Stop first.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
