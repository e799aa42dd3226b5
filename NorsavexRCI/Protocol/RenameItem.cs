using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Renames or moves the remote file or folder Path to NewPath; fails if NewPath exists.
    /// Answered by FileOperationResult.
    /// </summary>
    public sealed class RenameItem : FilePathMessage
    {
        internal RenameItem()
        {
        }

        public RenameItem(int requestId, string path, string newPath) : base(requestId, path)
        {
            NewPath = newPath;
        }

        public string NewPath { get; private set; }

        public override MessageType Type => MessageType.RenameItem;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteText(writer, NewPath);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            NewPath = ReadText(reader);
        }
    }
}
