namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Ends the running remote-control stream.
    /// </summary>
    public sealed class EndStream : Message
    {
        public override MessageType Type => MessageType.EndStream;
    }
}
