using System.IO;
using Norsavex.RCI.Licensing;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// An order for a licence of the given kind for this machine, with the name it is to be
    /// issued to and a free comment (e.g. how to reach the customer). The server answers nothing.
    /// </summary>
    public sealed class OrderLicense : Message
    {
        internal OrderLicense()
        {
        }

        public OrderLicense(LicenseKind kind, string name, string comment)
        {
            Kind = kind;
            Name = name;
            Comment = comment;
        }

        public LicenseKind Kind { get; private set; }

        public string Name { get; private set; }

        public string Comment { get; private set; }

        public override MessageType Type => MessageType.OrderLicense;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write((byte)Kind);
            WriteText(writer, Name);
            WriteText(writer, Comment);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Kind = (LicenseKind)reader.ReadByte();
            Name = ReadText(reader);
            Comment = ReadText(reader);
        }
    }
}
