using System.Threading;
using System.Threading.Tasks;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Makes a connection asynchronously; cancelling the token gives up the attempt.
    /// </summary>
    interface IConnectionFactory
    {
        Task<IConnection> GetConnectionAsync(CancellationToken token);
    }
}
