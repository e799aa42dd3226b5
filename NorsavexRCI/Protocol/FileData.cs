using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Bytes of a remote file read for RequestFileData; fewer bytes than asked mean the end of
    /// the file.
    /// </summary>
    public sealed class FileData : FileSystemMessage
    {
        internal FileData()
        {
        }

        public FileData(int requestId, byte[] data) : base(requestId)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public override MessageType Type => MessageType.FileData;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteBytes(writer, Data);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Data = ReadBytes(reader);
        }
    }
}
