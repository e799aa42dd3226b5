using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Tells the server which address book IDs to report presence for (Added) or to stop
    /// reporting (not Added); the answer is a ContactPresence for each added ID.
    /// </summary>
    public sealed class WatchContacts : Message
    {
        internal WatchContacts()
        {
        }

        public WatchContacts(int[] ids, bool added)
        {
            Ids = ids;
            Added = added;
        }

        public int[] Ids { get; private set; }

        public bool Added { get; private set; }

        public override MessageType Type => MessageType.WatchContacts;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(Added);
            writer.Write(Ids.Length);
            foreach (var id in Ids)
                writer.Write(id);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Added = reader.ReadBoolean();
            var count = reader.ReadInt32();
            if (count < 0 || count > reader.BaseStream.Length / 4)
                throw new InvalidDataException("Bad ID count " + count + ".");
            Ids = new int[count];
            for (var i = 0; i < count; i++)
                Ids[i] = reader.ReadInt32();
        }
    }
}
