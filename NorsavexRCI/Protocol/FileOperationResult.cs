using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Ends a file transfer request: Error is null on success, otherwise the remote machine's
    /// reason. Any request may be answered by this when it fails.
    /// </summary>
    public sealed class FileOperationResult : FileSystemMessage
    {
        internal FileOperationResult()
        {
        }

        public FileOperationResult(int requestId, string error) : base(requestId)
        {
            Error = error;
        }

        public string Error { get; private set; }

        public override MessageType Type => MessageType.FileOperationResult;

        protected override void WriteBody(BinaryWriter writer)
        {
            base.WriteBody(writer);
            WriteText(writer, Error);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            base.ReadBody(reader);
            Error = ReadText(reader);
        }
    }
}
