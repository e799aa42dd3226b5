using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Renames or moves the remote file or folder Path to NewPath; fails if NewPath exists.
    /// Answered by FileOperationResult.
    /// </summary>
    public sealed class RenameItem : FileSystemMessage
    {
        internal RenameItem()
        {
        }

        public RenameItem(int requestId, string path, string newPath) : base(requestId)
        {
            Path = path;
            NewPath = newPath;
        }

        public string Path { get; private set; }

        public string NewPath { get; private set; }

        public override MessageType Type => MessageType.RenameItem;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteText(writer, Path);
            WriteText(writer, NewPath);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Path = ReadText(reader);
            NewPath = ReadText(reader);
        }
    }
}
