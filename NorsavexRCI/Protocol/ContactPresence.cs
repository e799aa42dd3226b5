using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Whether the machine with a watched ID is online.
    /// </summary>
    public sealed class ContactPresence : Message
    {
        internal ContactPresence()
        {
        }

        public ContactPresence(int id, bool online)
        {
            Id = id;
            Online = online;
        }

        public int Id { get; private set; }

        public bool Online { get; private set; }

        public override MessageType Type => MessageType.ContactPresence;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(Online);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            Online = reader.ReadBoolean();
        }
    }
}
