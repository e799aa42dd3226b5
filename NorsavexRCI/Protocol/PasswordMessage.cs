using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Base of the messages that carry one password of a kind: a PasswordKind byte, then the
    /// value as text.
    /// </summary>
    public abstract class PasswordMessage : Message
    {
        protected PasswordMessage()
        {
        }

        protected PasswordMessage(PasswordKind kind, string value)
        {
            Kind = kind;
            Value = value;
        }

        public PasswordKind Kind { get; private set; }

        public string Value { get; private set; }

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
