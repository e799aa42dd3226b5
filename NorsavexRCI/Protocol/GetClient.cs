namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks the server for the current client build.
    /// </summary>
    public sealed class GetClient : Message
    {
        public override MessageType Type => MessageType.GetClient;
    }
}
