namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks for the content of the remote folder Path; answered by ResponseDirectory.
    /// </summary>
    public sealed class RequestDirectory : FilePathMessage
    {
        internal RequestDirectory()
        {
        }

        public RequestDirectory(int requestId, string path) : base(requestId, path)
        {
        }

        public override MessageType Type => MessageType.RequestDirectory;
    }
}
