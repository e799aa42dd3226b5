namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Sets a password at the server; an empty value clears it. The server answers with
    /// PasswordChanged.
    /// </summary>
    public sealed class SetPassword : PasswordMessage
    {
        internal SetPassword()
        {
        }

        public SetPassword(string value, PasswordKind kind) : base(kind, value)
        {
        }

        public override MessageType Type => MessageType.SetPassword;
    }
}
