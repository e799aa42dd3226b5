using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Connects to the server at the address and port from the options.
    /// </summary>
    internal sealed class TcpConnectionFactory : IConnectionFactory
    {
        private readonly string host;
        private readonly int port;

        public TcpConnectionFactory(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public async Task<IConnection> GetConnectionAsync(CancellationToken token)
        {
            var client = new TcpClient();
            try
            {
                using (token.Register(() => client.Close()))
                {
                    await client.ConnectAsync(host, port).ConfigureAwait(false);
                }
                token.ThrowIfCancellationRequested();
                return new TcpConnection(client);
            }
            catch
            {
                client.Close();
                throw;
            }
        }
    }
}
