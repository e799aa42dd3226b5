namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks the server for the address of the payment page; the answer is ResponsePaymentUrl.
    /// </summary>
    public sealed class RequestPaymentUrl : Message
    {
        public override MessageType Type => MessageType.RequestPaymentUrl;
    }
}
