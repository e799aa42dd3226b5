using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Base of the file transfer requests about one remote file or folder: after RequestId the
    /// body holds Path as text, then whatever the request adds.
    /// </summary>
    public abstract class FilePathMessage : FileSystemMessage
    {
        protected FilePathMessage()
        {
        }

        protected FilePathMessage(int requestId, string path) : base(requestId)
        {
            Path = path;
        }

        public string Path { get; private set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteText(writer, Path);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Path = ReadText(reader);
        }
    }
}
