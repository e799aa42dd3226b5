using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Creates the remote folder Path; fails if it exists. Answered by FileOperationResult.
    /// </summary>
    public sealed class CreateFolder : FileSystemMessage
    {
        internal CreateFolder()
        {
        }

        public CreateFolder(int requestId, string path) : base(requestId)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public override MessageType Type => MessageType.CreateFolder;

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
