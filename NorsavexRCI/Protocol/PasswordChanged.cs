namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The server's current session or permanent password; an empty permanent password means
    /// none is set.
    /// </summary>
    public sealed class PasswordChanged : PasswordMessage
    {
        internal PasswordChanged()
        {
        }

        public PasswordChanged(PasswordKind kind, string value) : base(kind, value)
        {
        }

        public override MessageType Type => MessageType.PasswordChanged;
    }
}
