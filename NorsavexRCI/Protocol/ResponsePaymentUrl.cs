using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The payment page address, or null when the server has none to give.
    /// </summary>
    public sealed class ResponsePaymentUrl : Message
    {
        internal ResponsePaymentUrl()
        {
        }

        public ResponsePaymentUrl(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        public override MessageType Type => MessageType.ResponsePaymentUrl;

        protected override void WriteBody(BinaryWriter writer) => WriteText(writer, Url);

        protected override void ReadBody(BinaryReader reader) => Url = ReadText(reader);
    }
}
