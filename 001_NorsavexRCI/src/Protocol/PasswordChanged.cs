using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The server's current session or permanent password; an empty permanent password means
    /// none is set.
    /// </summary>
    public sealed class PasswordChanged : Message
    {
        internal PasswordChanged()
        {
        }

        public PasswordChanged(PasswordKind kind, string value)
        {
            Kind = kind;
            Value = value;
        }

        public PasswordKind Kind { get; private set; }

        public string Value { get; private set; }

        public override MessageType Type => MessageType.PasswordChanged;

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
