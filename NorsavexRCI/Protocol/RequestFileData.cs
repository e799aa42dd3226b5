using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks for up to Count bytes of the remote file Path from Offset on; answered by FileData.
    /// </summary>
    public sealed class RequestFileData : FilePathMessage
    {
        internal RequestFileData()
        {
        }

        public RequestFileData(int requestId, string path, long offset, int count) : base(requestId, path)
        {
            Offset = offset;
            Count = count;
        }

        public long Offset { get; private set; }

        public int Count { get; private set; }

        public override MessageType Type => MessageType.RequestFileData;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            writer.Write(Offset);
            writer.Write(Count);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Offset = reader.ReadInt64();
            Count = reader.ReadInt32();
        }
    }
}
