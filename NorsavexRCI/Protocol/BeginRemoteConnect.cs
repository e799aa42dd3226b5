using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// A request to open a session with the machine of RemoteId; the server answers with
    /// RemoteConnectResult of the same Kind.
    /// </summary>
    public abstract class BeginRemoteConnect : Message
    {
        protected BeginRemoteConnect()
        {
        }

        protected BeginRemoteConnect(int remoteId, string password)
        {
            RemoteId = remoteId;
            Password = password;
        }

        public int RemoteId { get; private set; }

        public string Password { get; private set; }

        public abstract RemoteConnectKind Kind { get; }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(RemoteId);
            WriteText(writer, Password);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            RemoteId = reader.ReadInt32();
            Password = ReadText(reader);
        }
    }
}
