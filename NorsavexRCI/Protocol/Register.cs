using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The first message of a connection: the machine's fingerprint, from which the server
    /// derives a stable ID.
    /// </summary>
    public sealed class Register : Message
    {
        internal Register()
        {
        }

        public Register(string fingerprint)
        {
            Fingerprint = fingerprint;
        }

        public string Fingerprint { get; private set; }

        public override MessageType Type => MessageType.Register;

        protected override void WriteBody(BinaryWriter writer) => WriteText(writer, Fingerprint);

        protected override void ReadBody(BinaryReader reader) => Fingerprint = ReadText(reader);
    }
}
