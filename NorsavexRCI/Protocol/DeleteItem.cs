namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Deletes the remote file or folder (with its content) Path. Answered by FileOperationResult.
    /// </summary>
    public sealed class DeleteItem : FilePathMessage
    {
        internal DeleteItem()
        {
        }

        public DeleteItem(int requestId, string path) : base(requestId, path)
        {
        }

        public override MessageType Type => MessageType.DeleteItem;
    }
}
