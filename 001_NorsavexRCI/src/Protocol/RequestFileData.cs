using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks for up to Count bytes of the remote file Path from Offset on; answered by FileData.
    /// </summary>
    public sealed class RequestFileData : FileSystemMessage
    {
        internal RequestFileData()
        {
        }

        public RequestFileData(int requestId, string path, long offset, int count) : base(requestId)
        {
            Path = path;
            Offset = offset;
            Count = count;
        }

        public string Path { get; private set; }

        public long Offset { get; private set; }

        public int Count { get; private set; }

        public override MessageType Type => MessageType.RequestFileData;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteText(writer, Path);
            writer.Write(Offset);
            writer.Write(Count);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Path = ReadText(reader);
            Offset = reader.ReadInt64();
            Count = reader.ReadInt32();
        }
    }
}
