using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Base of the file transfer messages. The side that asks picks RequestId; every answer
    /// (ResponseDirectory, FileData or FileOperationResult) carries the same number back.
    /// Remote paths use '/' between names; an empty path is the top of the remote machine.
    /// </summary>
    public abstract class FileSystemMessage : Message
    {
        protected FileSystemMessage()
        {
        }

        protected FileSystemMessage(int requestId)
        {
            RequestId = requestId;
        }

        public int RequestId { get; private set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(RequestId);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            RequestId = reader.ReadInt32();
        }
    }
}
