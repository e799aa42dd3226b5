using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks for the content of the remote folder Path; answered by ResponseDirectory.
    /// </summary>
    public sealed class RequestDirectory : FileSystemMessage
    {
        internal RequestDirectory()
        {
        }

        public RequestDirectory(int requestId, string path) : base(requestId)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public override MessageType Type => MessageType.RequestDirectory;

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
