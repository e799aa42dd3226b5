namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks for a file transfer session.
    /// </summary>
    public sealed class BeginFileTransferControl : BeginRemoteConnect
    {
        internal BeginFileTransferControl()
        {
        }

        public BeginFileTransferControl(int remoteId, string password) : base(remoteId, password)
        {
        }

        public override RemoteConnectKind Kind => RemoteConnectKind.FileTransfer;

        public override MessageType Type => MessageType.BeginFileTransferControl;
    }
}
