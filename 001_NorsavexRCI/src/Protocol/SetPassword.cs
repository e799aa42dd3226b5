using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Sets a password at the server; an empty value clears it. The server answers with
    /// PasswordChanged.
    /// </summary>
    public sealed class SetPassword : Message
    {
        internal SetPassword()
        {
        }

        public SetPassword(string value, PasswordKind kind)
        {
            Value = value;
            Kind = kind;
        }

        public string Value { get; private set; }

        public PasswordKind Kind { get; private set; }

        public override MessageType Type => MessageType.SetPassword;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write((byte)Kind);
            WriteText(writer, Value);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Kind = (PasswordKind)reader.ReadByte();
            Value = ReadText(reader);
        }
    }
}
