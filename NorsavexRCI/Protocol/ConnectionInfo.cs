using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The ID the server assigned to this machine and its licence; a null License means no
    /// licence was found.
    /// </summary>
    public sealed class ConnectionInfo : Message
    {
        internal ConnectionInfo()
        {
        }

        public ConnectionInfo(int id, LicenseInfo license)
        {
            Id = id;
            License = license;
        }

        public int Id { get; private set; }

        public LicenseInfo License { get; private set; }

        public override MessageType Type => MessageType.ConnectionInfo;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(Id);
            LicenseInfo.Write(writer, License);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            License = LicenseInfo.Read(reader);
        }
    }
}
