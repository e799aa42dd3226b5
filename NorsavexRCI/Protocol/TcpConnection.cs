using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// IConnection over a TCP stream. Each message is framed by its length as a little-endian
    /// 32-bit integer. Sends are written in call order under a lock.
    /// </summary>
    internal sealed class TcpConnection : IConnection
    {
        public const int MaxFrameLength = 64 << 20;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();

        public TcpConnection(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public Task SendAsync(Message message, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                var body = message.ToArray();
                var frame = new byte[4 + body.Length];
                WriteLength(frame, body.Length);
                Buffer.BlockCopy(body, 0, frame, 4, body.Length);
                lock (sendLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                var result = new TaskCompletionSource<bool>();
                result.SetException(e);
                return result.Task;
            }
        }

        /// <summary>
        /// Ends normally when the other side closes the connection or it breaks; cancelling the
        /// token closes the connection and ends the task as cancelled.
        /// </summary>
        public async Task ReadAsync(Action<Message[]> processor, CancellationToken token)
        {
            var buffer = new byte[64 * 1024];
            var filled = 0;
            using (token.Register(() => client.Close()))
            {
                while (true)
                {
                    int read;
                    try
                    {
                        read = await stream.ReadAsync(buffer, filled, buffer.Length - filled, token).ConfigureAwait(false);
                    }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
                    {
                        token.ThrowIfCancellationRequested();
                        return;
                    }
                    token.ThrowIfCancellationRequested();
                    if (read == 0)
                        return;
                    filled += read;

                    var batch = new List<Message>();
                    var offset = 0;
                    while (filled - offset >= 4)
                    {
                        var length = ReadLength(buffer, offset);
                        if (length < 1 || length > MaxFrameLength)
                            throw new InvalidDataException("Bad frame length " + length + ".");
                        if (filled - offset - 4 < length)
                        {
                            if (4 + length > buffer.Length)
                                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, 4 + length));
                            break;
                        }
                        batch.Add(Message.FromArray(buffer, offset + 4, length));
                        offset += 4 + length;
                    }
                    if (offset > 0)
                    {
                        Buffer.BlockCopy(buffer, offset, buffer, 0, filled - offset);
                        filled -= offset;
                    }
                    if (batch.Count > 0)
                        processor(batch.ToArray());
                }
            }
        }

        public void Dispose()
        {
            client.Close();
        }

        private static void WriteLength(byte[] data, int length)
        {
            data[0] = (byte)length;
            data[1] = (byte)(length >> 8);
            data[2] = (byte)(length >> 16);
            data[3] = (byte)(length >> 24);
        }

        private static int ReadLength(byte[] data, int offset)
            => data[offset] | data[offset + 1] << 8 | data[offset + 2] << 16 | data[offset + 3] << 24;
    }
}
