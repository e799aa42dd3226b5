using System;
using System.Threading;
using System.Threading.Tasks;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// A message channel that is disposed when it is no longer used.
    /// </summary>
    interface IConnection : IDisposable
    {
        Task SendAsync(Message message, CancellationToken token);

        /// <summary>
        /// The processor may receive several messages in one batch. The task ends when reading
        /// stops or the token is cancelled.
        /// </summary>
        Task ReadAsync(Action<Message[]> processor, CancellationToken token);
    }
}
