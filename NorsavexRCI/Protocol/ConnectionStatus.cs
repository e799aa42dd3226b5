using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The server's ConnectedStatus flags for this client: an update, another user, or the
    /// licence state.
    /// </summary>
    public sealed class ConnectionStatus : Message
    {
        internal ConnectionStatus()
        {
        }

        public ConnectionStatus(ConnectedStatus status)
        {
            Status = status;
        }

        public ConnectedStatus Status { get; private set; }

        public override MessageType Type => MessageType.ConnectionStatus;

        protected override void WriteBody(BinaryWriter writer) => writer.Write((byte)Status);

        protected override void ReadBody(BinaryReader reader) => Status = (ConnectedStatus)reader.ReadByte();
    }
}
