using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The content of the remote folder asked for by RequestDirectory.
    /// </summary>
    public sealed class ResponseDirectory : FileSystemMessage
    {
        internal ResponseDirectory()
        {
        }

        public ResponseDirectory(int requestId, FileSystemItem[] items) : base(requestId)
        {
            Items = items;
        }

        public FileSystemItem[] Items { get; private set; }

        public override MessageType Type => MessageType.ResponseDirectory;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            writer.Write(Items.Length);
            foreach (var item in Items)
                item.Write(writer);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            var count = reader.ReadInt32();
            if (count < 0 || count > reader.BaseStream.Length)
                throw new InvalidDataException("Bad item count.");
            Items = new FileSystemItem[count];
            for (var i = 0; i < count; i++)
                Items[i] = FileSystemItem.Read(reader);
        }
    }
}
