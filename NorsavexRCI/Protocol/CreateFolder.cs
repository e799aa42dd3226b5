namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Creates the remote folder Path; fails if it exists. Answered by FileOperationResult.
    /// </summary>
    public sealed class CreateFolder : FilePathMessage
    {
        internal CreateFolder()
        {
        }

        public CreateFolder(int requestId, string path) : base(requestId, path)
        {
        }

        public override MessageType Type => MessageType.CreateFolder;
    }
}
