using System;
using System.ComponentModel;

namespace Norsavex.ComponentModel
{
    /// <summary>
    /// Receives the result of an operation when it completes.
    /// </summary>
    public delegate void OperationCompletedHandler<T>(OperationCompletedEventArgs<T> e);

    /// <summary>
    /// Completion of an asynchronous operation: error, cancellation and caller state as in
    /// AsyncCompletedEventArgs, plus the operation's result.
    /// </summary>
    public class OperationCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly T result;

        public OperationCompletedEventArgs(T result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            this.result = result;
        }

        /// <summary>
        /// Throws the operation's error (or InvalidOperationException when cancelled) instead of
        /// returning a result that was never produced.
        /// </summary>
        public T Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return result;
            }
        }
    }
}
