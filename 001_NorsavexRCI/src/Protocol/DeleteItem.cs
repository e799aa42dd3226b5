using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Deletes the remote file or folder (with its content) Path. Answered by FileOperationResult.
    /// </summary>
    public sealed class DeleteItem : FileSystemMessage
    {
        internal DeleteItem()
        {
        }

        public DeleteItem(int requestId, string path) : base(requestId)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public override MessageType Type => MessageType.DeleteItem;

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
