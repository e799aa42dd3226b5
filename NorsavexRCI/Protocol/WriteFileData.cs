using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Writes Data into the remote file Path at Offset; Offset 0 creates the file or empties an
    /// existing one. Answered by FileOperationResult.
    /// </summary>
    public sealed class WriteFileData : FilePathMessage
    {
        internal WriteFileData()
        {
        }

        public WriteFileData(int requestId, string path, long offset, byte[] data) : base(requestId, path)
        {
            Offset = offset;
            Data = data;
        }

        public long Offset { get; private set; }

        public byte[] Data { get; private set; }

        public override MessageType Type => MessageType.WriteFileData;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            writer.Write(Offset);
            WriteBytes(writer, Data);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Offset = reader.ReadInt64();
            Data = ReadBytes(reader);
        }
    }
}
