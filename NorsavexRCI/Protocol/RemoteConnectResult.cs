using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The server's answer to a BeginRemoteControl or BeginFileTransferControl.
    /// </summary>
    public sealed class RemoteConnectResult : Message
    {
        internal RemoteConnectResult()
        {
        }

        public RemoteConnectResult(RemoteConnectKind kind, int remoteId, RemoteConnectStatus status)
        {
            Kind = kind;
            RemoteId = remoteId;
            Status = status;
        }

        public RemoteConnectKind Kind { get; private set; }

        public int RemoteId { get; private set; }

        public RemoteConnectStatus Status { get; private set; }

        public override MessageType Type => MessageType.RemoteConnectResult;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write((byte)Kind);
            writer.Write(RemoteId);
            writer.Write((byte)Status);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Kind = (RemoteConnectKind)reader.ReadByte();
            RemoteId = reader.ReadInt32();
            Status = (RemoteConnectStatus)reader.ReadByte();
        }
    }
}
