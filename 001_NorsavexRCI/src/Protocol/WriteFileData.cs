using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Writes Data into the remote file Path at Offset; Offset 0 creates the file or empties an
    /// existing one. Answered by FileOperationResult.
    /// </summary>
    public sealed class WriteFileData : FileSystemMessage
    {
        internal WriteFileData()
        {
        }

        public WriteFileData(int requestId, string path, long offset, byte[] data) : base(requestId)
        {
            Path = path;
            Offset = offset;
            Data = data;
        }

        public string Path { get; private set; }

        public long Offset { get; private set; }

        public byte[] Data { get; private set; }

        public override MessageType Type => MessageType.WriteFileData;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteText(writer, Path);
            writer.Write(Offset);
            writer.Write(Data.Length);
            writer.Write(Data);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Path = ReadText(reader);
            Offset = reader.ReadInt64();
            var length = reader.ReadInt32();
            if (length < 0 || length > reader.BaseStream.Length)
                throw new InvalidDataException("Bad data length.");
            Data = reader.ReadBytes(length);
            if (Data.Length != length)
                throw new EndOfStreamException();
        }
    }
}
