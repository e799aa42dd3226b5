namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks for a remote control with keyboard and mouse session.
    /// </summary>
    public sealed class BeginRemoteControl : BeginRemoteConnect
    {
        internal BeginRemoteControl()
        {
        }

        public BeginRemoteControl(int remoteId, string password) : base(remoteId, password)
        {
        }

        public override RemoteConnectKind Kind => RemoteConnectKind.Control;

        public override MessageType Type => MessageType.BeginRemoteControl;
    }
}
